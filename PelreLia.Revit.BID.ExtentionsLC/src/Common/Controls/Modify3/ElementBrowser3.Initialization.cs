/*
 * Builds the element grid for this browser control from Revit elements and connects the grid's
 * events and menu actions to Revit. The Init and InitOpenings methods build a DataTable from
 * ElementInfoCS objects through ElementsToDataTable, pick the visible column list, and hand both
 * to bidBrowser.Init. The column list is loaded from storage, or defaults are created and saved
 * when none exists. Init(string) wires the configure, delete, selection and cell events. The menu
 * handlers wrap model changes in Revit SubTransactions and refresh the grid afterwards. Shared
 * state includes _dataTable, selectedParameters, _selectedParametersInfoList and
 * wrapedCommandData.commandData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.BID;
using PelreLia.Revit.BID.ExtentionsLC.Common.Normatives;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {
        /// <summary>
        /// Returns false only when the openings table cannot be built; in every other case it
        /// configures bidBrowser and returns true.
        /// </summary>
        public virtual bool InitOpenings(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, DataTable dtEPP, ref string selectedCategory, bool useModlessBem = false)
        {
            // Starts with no chosen categories, so FormShowData_FormAfterShown pre-selects nothing
            // until _selectedCategories is filled again.
            _selectedCategories = new List<Category>();

            // Keeps the element and document lists so that InitData can later rebuild the table
            // without being given them again.
            _allElements = elements;
            _allDocuments = allDocuments;

            // The command data stored here is what PromptSelectCategory, InitData and the menu
            // handlers later read to reach the active document.
            wrapedCommandData.commandData = commandData;

            this.selectedElements = selectedElements;


            // Each call starts with empty dictionaries, so columns from an earlier build do not
            // carry over.
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // Copies allParameters while it is still empty, so commonParameters also starts empty;
            // both are passed by ref to the table builder, which may replace them.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            // A stored column list takes priority; only when loading returns null are defaults
            // built, saved and used, so the next call finds a saved list.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                // This branch runs only when the loaded list is null, so
                // DefaultColumnsInitialization always receives null here.
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }

            // Runs after selectedParameters has been set, whichever branch above was taken.
            AddSpecialColumns();

            // Rebuilds the category list from scratch, adding one entry per element in input
            // order.
            CategoryNames.Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            // With exactly one entry, e.g. "Walls", the title suffix becomes " - Walls" and the
            // view is single-category. With an empty element list neither branch runs, so
            // CategoryName and _isMultipleCategories keep their earlier values.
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

            // Unlike Init, this passes a new empty set where Init passes HiddenParameters, and it
            // also fills groupingParameters by ref.
            _dataTable = elementsToDataTable.BuildTableOpenings(elements, hiddenColumns, new HashSet<string>()
                , ref allParameters, ref commonParameters, allDocuments,false, true, ref groupingParameters);
            // The OpeningInfo column can only be added to a table that exists, so a failed build
            // stops here with false.
            if (_dataTable == null)
            {
                return false;
            }
            // The OpeningInfo column is added after the build, so the table must be non-null here;
            // the null check above guards this line.
            _dataTable.Columns.Add("OpeningInfo", typeof(OpeningInfo));
            // Rows are grouped by these three fields: the opening change-type field, then
            // WindowUID, then OpeningUID. The list is set before bidBrowser.Init so that Init sees
            // it.
            bidBrowser._groupFields=new List<string>{GlobalParametersOpenings.ChangeTypeOpeningFiledName,"WindowUID","OpeningUID"};

            
            if (_dataTable == null)
            {
                return false;
            }

            // The tree controller needs a back-reference to the browser, which is set in the
            // initializer. It is installed before Init runs.
            bidBrowser.TreeViewController = new OpeningsTreeViewController()
            {
                bidBrowser = bidBrowser
            };
            // bidBrowser.Init receives the caller's dtEPP table. _dataTable stays in this
            // control's field.
            bidBrowser.Init(commandData, dtEPP, selectedParameters, controler);
            return true;
        }

        public void join()
        {
            System.Data.DataTable dt1 = new System.Data.DataTable();
            dt1.Columns.Add("CustID", typeof(int));
            dt1.Columns.Add("ColX", typeof(int));
            dt1.Columns.Add("ColY", typeof(int));

            System.Data.DataTable dt2 = new System.Data.DataTable();
            dt2.Columns.Add("CustID", typeof(int));
            dt2.Columns.Add("ColZ", typeof(int));



            for (int i = 1; i <= 5; i++)
            {
                DataRow dr = dt1.NewRow();

                dr["CustID"] = i;
                dr["ColX"] = 10 + i;
                dr["ColY"] = 20 + i;

                dt1.Rows.Add(dr);

                dr = dt2.NewRow();

                dr["CustID"] = i;
                dr["ColZ"] = 30 + i;

                dt2.Rows.Add(dr);
            }


            var reader1 = dt1.AsEnumerable();
            var reader2 = dt2.AsEnumerable();




            var results = reader1.Join(reader2, r1 => r1.Field<int>("CustID"), r2 => r2.Field<int>("CustID"),
                (r1, r2) => new { CustID = r1.Field<int>("CustID"), ColX = r1.Field<int>("ColX"), ColY = r1.Field<int>("ColY"), ColZ = r2.Field<int>("ColZ") });



            foreach (var r in results)
            {
                Console.WriteLine("ID = {0}, ColX = {1}, ColY = {2}, ColZ = {3}", r.CustID, r.ColX, r.ColY, r.ColZ);
            }
        }
        
        /// <summary>
        /// Returns true when at least one category was chosen. The out list is empty when the
        /// dialog is cancelled, when no categories are available, or when none of the requested
        /// categoryIds match.
        /// </summary>
        private bool PromptSelectCategory(out List<Category> selectedCats, bool multiSelect = false, HashSet<int>  categoryIds = null)
        {
            selectedCats = new List<Category>();

            // The result may be null or empty. Both cases skip the filtering and the dialog and
            // lead to a false return.
            Dictionary<string, Category> allCats = ModifyElementsCategories.ChooseCategory(wrapedCommandData.commandData);

            // Filtering applies only when the caller passes a non-empty categoryIds set; otherwise
            // every category from ChooseCategory is offered.
            if (allCats != null && allCats.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> newAllCats = new Dictionary<string, Category>();
                foreach (var allCat in allCats)
                {
                    // Categories are matched by the integer value of their Id. Entries with a null
                    // category or id are dropped.
                    if (allCat.Value != null && allCat.Value.Id != null && categoryIds.Contains(allCat.Value.Id.IntegerValue))
                    {
                        newAllCats.Add(allCat.Key, allCat.Value);
                    }
                }
                // When at least one category matches, the filtered dictionary replaces the full
                // one.
                if (newAllCats != null && newAllCats.Count > 0)
                {
                    allCats.Clear();
                    allCats = newAllCats;
                }
                else
                {
                    // When no requested id matched, the message lists each requested id. Each line
                    // shows its BuiltInCategory member name, or the plain number if the id is not
                    // a defined member. The map is then emptied so that no dialog opens.
                    string missingCategoriesNameString = string.Empty;
                    foreach (var id in categoryIds)
                    {
                        BuiltInCategory builtInCategory = (BuiltInCategory)id;
                        missingCategoriesNameString += " - " + builtInCategory + "\n";
                    }
                    MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), missingCategoriesNameString), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    allCats.Clear();
                }
            }
            if (allCats != null && allCats.Count > 0)
            {
                Category selectedCat;
                DataTable dt = new DataTable();
                // The first column holds the Category object for reading back the choice. The
                // second holds the display name that the user sees and that rows are sorted by.
                dt.Columns.Add("CategoryElement", typeof(Category));
                dt.Columns.Add("Category");
                // The DataView sort also applies to rows added after it is set, so the dialog
                // lists categories alphabetically by name.
                dt.DefaultView.Sort = "Category";
                foreach (var allCat in allCats)
                {
                    dt.Rows.Add(allCat.Value, allCat.Key);
                }

                dt.DefaultView.Sort = "Category";
                GC.Collect();
                string cationCategories = Localization.GetString("globalCaptionSelectCategories");
                string captionCategory = Localization.GetString("globalCaptionCategory");
                // The visibility array hides the Category object column. The width array gives the
                // visible name column 300 pixels.
                FormShowData form = new FormShowData(dt.DefaultView, cationCategories, DataGridViewSelectionMode.FullRowSelect,
                    new[] { false, true }, new[] { 10, 300 },new[] { "CategoryElement", captionCategory });

                form.EnableDoubleClick();
                // The multiSelect argument decides whether the user may pick more than one row.
                form.dataGrid.MultiSelect = multiSelect;
                form.Width = 300;

                DialogResult dr = form.ShowDialog();
                selectedCat = null;
                // Only an OK result reads the selection. Any other result leaves selectedCats
                // empty, and the method returns false.
                if (dr == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection selectedRows = form.dataGrid.SelectedRows;
                    if (selectedRows != null)
                    {
                        foreach (DataGridViewRow selectedRow in selectedRows)
                        {
                            try
                            {
                                // In multi-select mode every selected row is read, and a category
                                // whose Id is already in the list is skipped.
                                if (multiSelect)
                                {
                                    selectedCat = selectedRow.Cells["CategoryElement"].Value as Category;
                                    // If the cell does not hold a Category, selectedCat is null,
                                    // the Id access throws, and the empty catch skips that row.
                                    if (!selectedCats.Any(c => c.Id == selectedCat.Id))
                                    {
                                        selectedCats.Add(selectedCat);
                                    }
                                    _isMultipleCategories = true;
                                }
                                else
                                {
                                    // In single-select mode the first row in SelectedRows is taken
                                    // and the method returns at once.
                                    selectedCat = selectedRow.Cells["CategoryElement"].Value as Category;
                                    selectedCats.Add(selectedCat);
                                    _isMultipleCategories = false;
                                    return true;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            if (selectedCats.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each call adds another subscription to every event below, so a second call makes each
        /// handler run twice per event.
        /// </summary>
        public virtual void Init(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            // An existing controller is kept; one is only created when none has been assigned yet.
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }
            // Both generic buttons are hidden for this browser.
            bidBrowser.GenericButton.Visible = false;
            bidBrowser.GenericButton1.Visible = false;

            // The Before/After pairs take a snapshot of the rows and restore it around a
            // configure, and set the delete-completed flag around a delete.
            bidBrowser.BeforeConfigure += bidBrowser_BeforeConfigure;
            bidBrowser.AfterConfigure += bidBrowser_AfterConfigure;
            bidBrowser.BeforeDelete += bidBrowser_BeforeDelete;
            bidBrowser.AfterDelete += bidBrowser_AfterDelete;

            bidBrowser.DataSourceChanged += DataGridView_DataSourceChanged;
            bidBrowser.TreeAfterSelect += bidBrowser_TreeAfterSelect;
            bidBrowser.RowDeleted += bidBrowser_RowDeleted;

            // Add our handler.
            bidBrowser.DataGridView.CellValueChanged += DataGridView_CellValueChanged;
            bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;
            bidBrowser.DataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            bidBrowser.DataGridView.DataError += DataGridView_DataEror;
        }

        /// <summary>
        /// Works only inside a MODIFY2_TEST form and needs selected rows whose elements all share
        /// one category. When the form has a library location, NormativeData runs in a
        /// SubTransaction. Otherwise the general parameter creation dialog is shown, and the grid
        /// is refreshed on OK.
        /// </summary>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            MODIFY2_TEST form = this.FindForm() as MODIFY2_TEST;
            if (form == null)
            {
                return;
            }
            List<ElementInfoCS> selectedElementsCs = GetSelectedElementInfoCSList();
            if (selectedElementsCs != null && selectedElementsCs.Count > 0)
            {
                List<Element> selectedElements = new List<Element>();
                HashSet<int> selectedElementsCategoryIds = new HashSet<int>();
                // Rows with a null entry or null Element are skipped. Elements without a category
                // add nothing to the category set.
                foreach (var selectedElementsC in selectedElementsCs)
                {
                    if (selectedElementsC != null && selectedElementsC.Element != null)
                    {
                        selectedElements.Add(selectedElementsC.Element);
                        if (selectedElementsC.Element.Category != null && selectedElementsC.Element.Category.Id != null && !selectedElementsCategoryIds.Contains(selectedElementsC.Element.Category.Id.IntegerValue))
                        {
                            selectedElementsCategoryIds.Add(selectedElementsC.Element.Category.Id.IntegerValue);
                        }
                    }
                }
                // Two or more distinct categories stop the action. Zero categories, when every
                // element lacks one, pass this check.
                if (selectedElementsCategoryIds.Count > 1)
                {
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneCartegory"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (form.LibraryLocation != null)
                {
                    SubTransaction subTransaction = new SubTransaction(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
                    try
                    {
                        var elementsCategories = GetAllElementsCategories();
                        // The SubTransaction is started only when GetAllElementsCategories returns
                        // exactly one entry; otherwise nothing is changed.
                        if (elementsCategories != null && elementsCategories.Count == 1)
                        {
                            subTransaction.Start();

                            // The category id is the key of that single entry, and the data is
                            // applied to the selected elements only.
                            NormativeData nd = new NormativeData(wrapedCommandData.commandData, form.LibraryLocation, null) { CategoryId = elementsCategories.ElementAt(0).Key, Elements = selectedElements };
                            Result manageResult = nd.ManageData("PV_M_", "Project Data - Proceed Files");
                            if (manageResult == Result.Succeeded)
                            {
                                // Regenerating before RefreshAllData means the grid re-reads a
                                // model that already reflects the changes. The second regenerate
                                // happens before the commit.
                                Utilities.Utilities.RegenerateDocument(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
                                RefreshAllData(false);
                                Utilities.Utilities.RegenerateDocument(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
                                SubTransactionUtilities.Commit(subTransaction);
                            }
                            else
                            {
                                // A result other than Succeeded discards every change made since
                                // subTransaction.Start.
                                SubTransactionUtilities.RollBack(subTransaction);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception from the steps above also rolls the SubTransaction back.
                        SubTransactionUtilities.RollBack(subTransaction);
                    }
                }
                else
                {
                    GeneralParameterCreatorForm generalPrameterCreatorForm = new GeneralParameterCreatorForm(wrapedCommandData.commandData, Localization.GetString("commandCreateParametes"), selectedElements, true);
                    DialogResult dr = generalPrameterCreatorForm.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        RefreshAllData(false);
                    }
                }
            }
            else
            {
                MessageBox.Show(Localization.GetString("messagePleaseSelectOneDataRow"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Same flow as RefreshSelectedParameters, except that the caller supplies the default
        /// column list. A failed load counts as having no saved list. A failed save leaves
        /// _selectedParametersInfoList null and selectedParameters unchanged.
        /// </summary>
        public virtual void InitWithDefaultSelectedParameters(string specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            try
            {
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            catch
            {
                _selectedParametersInfoList = null;
            }

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                try
                {
                    this.SaveSelectedParameters(defaultParametersList);
                    _selectedParametersInfoList = defaultParametersList;
                    selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
                }
                catch
                {
                    _selectedParametersInfoList = null;
                }
            }
            // Init(string) then stores the same file name again and subscribes the event handlers.
            this.Init(specifiedParametersFileName);
        }

        
        /// <summary>
        /// Returns the index of the first separator, or 0 when there is none. For [Copy, Paste,
        /// separator, Delete] it returns 2. A separator at index 0 also gives 0, so callers cannot
        /// tell that case from having no separator.
        /// </summary>
        internal int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            for (int i = 0; i < toolStripItemCollection.Count; i++)
            {
                if (toolStripItemCollection[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return 0;
        }



        

        /// <summary>
        /// Together with BeforeDelete, this makes _bem._deleteCompleted false while a delete runs
        /// and true once it has finished.
        /// </summary>
        void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = true;
        }

        void bidBrowser_BeforeDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = false;
        }

        /// <summary>
        /// Reloads only the column choice for a new file name and does not rebuild the table. When
        /// nothing is stored, defaults are created and saved, as in InitOpenings.
        /// </summary>
        public void RefreshSelectedParameters(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            AddSpecialColumns();
        }


        /// <summary>
        /// Passing null makes the other overload create its own SelectCategoryModify2 dialog when
        /// the element list is empty.
        /// </summary>
        public virtual bool Init(Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            return Init(form, commandData, allDocuments, elements, selectedElements, null);
        }

        /// <summary>
        /// Returns false when the user cancels the category dialog or the table cannot be built.
        /// Unlike InitOpenings, this does not update _allElements or _allDocuments, so InitData
        /// keeps using the lists stored earlier.
        /// </summary>
        public virtual bool Init(Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 formSelectCategory)
        {
            wrapedCommandData.commandData = commandData;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            // With no elements given, the user picks a category. Its elements replace the list,
            // and each one is added to the caller's selectedElements set, which is changed in
            // place.
            if (elements.Count == 0)
            {
                if (formSelectCategory == null)
                {
                    formSelectCategory = new SelectCategoryModify2(commandData);
                }
                formSelectCategory.ShowDialog();
                if (formSelectCategory.DialogResult == DialogResult.OK)
                {
                    elements = formSelectCategory.CategoryElements;
                    foreach (var categoryElement in elements)
                    {
                        selectedElements.Add(categoryElement);
                    }
                }
                else
                {
                    return false;
                }
            }
            // HiddenParameters is created empty when missing, so BuildTable never receives null
            // for it.
            if (HiddenParameters == null)
            {
                HiddenParameters = new HashSet<string>();
            }

            _dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns, HiddenParameters, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            try
            {
                // Controllers that implement IBidBrowserDataProceeder may change the built table
                // and allParameters before the grid sees them.
                var controllerStaticSchedule = controler as IBidBrowserDataProceeder;
                if (controllerStaticSchedule != null)
                {
                    controllerStaticSchedule.PrepareBidBrowserData(_dataTable, ref allParameters);
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", exception);
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }
        /// <summary>
        /// Rebuilds the table from the element and document lists that InitOpenings stored, using
        /// the current selectedParameters. Returns false when the build yields null.
        /// </summary>
        protected bool InitData()
        {
           
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
             _dataTable = elementsToDataTable.BuildTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments,false,true,ref groupingParameters);
            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.Init(wrapedCommandData.commandData, _dataTable, selectedParameters, controler);
            return true;
        }

        /// <summary>
        /// Pre-selects the dialog rows whose category name matches a category in
        /// _selectedCategories. Matching is by Name, not by Id. Rows that match none are
        /// deselected, and rows without a Category value are left as they are.
        /// </summary>
        protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
        {
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                FormShowData form = sender as FormShowData;
                if (form != null)
                {
                    foreach (DataGridViewRow row in form.dataGrid.Rows)
                    {
                        Category category = row.Cells["CategoryElement"].Value as Category;
                        if (category != null)
                        {
                            bool isSelectedCategory = false;
                            foreach (var selectedCategory in _selectedCategories)
                            {
                                if (selectedCategory.Name == category.Name)
                                {
                                    isSelectedCategory = true;
                                    break;
                                }
                            }
                            if (isSelectedCategory)
                            {
                                row.Selected = true;
                            }
                            else
                            {
                                row.Selected = false;
                            }
                        }
                    }

                    form.Width = 300;

                }

            }
        }

        /// <summary>
        /// The blueprint dialog runs only after the SubTransaction has started. OK commits it,
        /// regenerates the document and redraws the active view. Any other result rolls back
        /// everything the dialog changed.
        /// </summary>
        private void miCreateBluePrint_Click(object sender, EventArgs e)
        {
            SubTransaction subTrans = new SubTransaction(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
            UIDocument uiDoc = new UIDocument(wrapedCommandData.commandData.Application.ActiveUIDocument.Document);
            TransactionStatus startTransactionStatus = subTrans.Start();
            if (startTransactionStatus == TransactionStatus.Started)
            {
                HashSet<ElementInfoCS> selectedElements = GetSelectedElementInfoCSs();
                var frm = new CreateBuePrintForm(selectedElements, wrapedCommandData.commandData);
                frm.ShowDialog();
                if (frm.DialogResult == DialogResult.OK)
                {
                    TransactionStatus commitTransactionStatus = subTrans.Commit();
                    wrapedCommandData.commandData.Application.ActiveUIDocument.Document.Regenerate();
                    uiDoc.RefreshActiveView();
                }
                else
                {
                    subTrans.RollBack();
                }
            }

        }

        /// <summary>
        /// Applies the snapshot taken in BeforeConfigure, so after reconfiguring the grid shows
        /// only the rows that were visible before. An empty snapshot leaves the rows unfiltered,
        /// and exceptions from filtering are ignored.
        /// </summary>
        protected virtual void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                try
                {
                    bidBrowser.FilterRows(delegate(object item)
                    {
                        // Items that are not ElementInfoCS become null through the cast and are
                        // checked against the set as null.
                        if (item != null && selectedElementsFromCurrentGridView.Contains(item as ElementInfoCS))
                        {
                            return true;
                        }
                        return false;
                    });
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Runs before the configure, so the snapshot reflects the filtering the user had applied.
        /// </summary>
        void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
        }



        /// <summary>
        /// Returns true when every cell has the same row index as the first one, and also for an
        /// empty collection. Cells on rows 3, 3 and 3 give true; rows 3 and 4 give false at the
        /// second cell.
        /// </summary>
        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int row = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (row != -1)
                {
                    if (cell.RowIndex == row)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                row = cell.RowIndex;
            }
            return true;
        }



        /// <summary>
        /// Pasting needs exactly one target cell and a copied block. Each copied cell keeps its
        /// offset from the block's top-left corner, minRowIndex and minColumnIndex, counted from
        /// the target cell.
        /// </summary>
        private void miPaste_Click(object sender, EventArgs e)
        {
            if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
            {
                DataGridViewCell SelectedDataGridViewCell = bidBrowser.DataGridView.SelectedCells[0];
                foreach (DataGridViewCell cell in cells)
                {
                    // Example: copied cells at (row 5, column 2), (5, 3) and (6, 2) have a minimum
                    // of row 5 and column 2. With the target at (10, 4), they land at (10, 4),
                    // (10, 5) and (11, 4).
                    int actualColumnIndex = SelectedDataGridViewCell.ColumnIndex + cell.ColumnIndex - minColumnIndex;
                    int actualRowIndex = SelectedDataGridViewCell.RowIndex + cell.RowIndex - minRowIndex;
                    // Positions that fall outside the grid are skipped, so a block pasted near the
                    // edge is cut off rather than failing.
                    if (actualColumnIndex < 0 || actualColumnIndex >= bidBrowser.DataGridView.ColumnCount || actualRowIndex >= bidBrowser.DataGridView.RowCount || actualRowIndex < 0)
                    {
                        continue;
                    }
                    DataGridViewCell actualColumn = bidBrowser.DataGridView.Rows[actualRowIndex].Cells[actualColumnIndex];
                    // Read-only target cells keep their values; the rest of the block is still
                    // pasted.
                    if (actualColumn.ReadOnly)
                    {
                        continue;
                    }
                    // The value is written through the cell, so the CellValueChanged handler
                    // subscribed in Init(string) runs for each changed cell.
                    actualColumn.Value = cell.Value;
                }
            }
        }

    }
}
