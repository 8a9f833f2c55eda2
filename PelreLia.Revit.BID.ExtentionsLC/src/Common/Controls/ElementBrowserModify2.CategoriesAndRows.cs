/*
 * Extends the element browser control with category bookkeeping and with keeping its grid rows in
 * step with Revit elements. InitTypes sets up the shared state (element list, documents, parameter
 * dictionaries, selected categories). When no elements were passed in, it collects elements of the
 * first requested category from every document, then builds the DataTable and hands it to
 * bidBrowser. The refresh, add, remove and update methods all read that state, so InitTypes must
 * run before them. Elements from a document whose PathName differs from the active document's are
 * marked ReadOnly, and parameter selections round-trip through LoadSelectedParameters and
 * SaveSelectedParameters.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
    using PelreLia.Revit.BID.ExtentionsLC.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Collects each distinct Category string from _allElements in first-seen order; for
        /// elements in Walls, Walls, Doors it returns Walls, Doors. Any exception is logged and the
        /// names gathered so far are returned, so the result is a list even on failure.
        /// </summary>
        public List<string> GetAllElementsCategoriesNames()
        {
            List<string> list = new List<string>();
            try
            {
                foreach (string str in (from x in this._allElements
                                        select x.Category).Distinct<string>())
                {
                    list.Add(str);
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetSelectedCategoriesNames()  ", exception);
            }
            return list;
        }

        public List<Category> GetSelectedCategories()
        {
            // Returns the field itself, so a caller that changes the list changes the control's
            // selection; it stays null until InitTypes or SetSelectedCategories assigns it.
            return this._selectedCategories;
        }

        /// <summary>
        /// Only the reference is replaced and the grid is not rebuilt here, which is why
        /// RefreshAllDataFromSortFilter follows this call with RefreshAllData.
        /// </summary>
        public void SetAllElememts(List<ElementInfoCS> newWallElements)
        {
            this._allElements = newWallElements;
        }

        /// <summary>
        /// Takes back the parameters added during this session: each name in
        /// _addedSelectedParametersByCommans that is still selected and known in allParameters
        /// leaves selectedParameters, and its first match leaves the stored list, which is then
        /// saved. With a null or empty added list nothing is loaded or saved.
        /// </summary>
        internal void ButtonCancelClicked()
        {
            if ((this._addedSelectedParametersByCommans != null) && (this._addedSelectedParametersByCommans.Count > 0))
            {
                // Loaded once before the loop so that all removals apply to one list and a single
                // save at the end writes them.
                List<ParameterInfo> sourceProperty = this.LoadSelectedParameters();
                foreach (string str in this._addedSelectedParametersByCommans)
                {
                    // The lambdas below capture this local.
                    string parameterName = str;
                    if ((this.selectedParameters != null) && this.selectedParameters.Any(x => x == parameterName))
                    {
                        KeyValuePair<string, ParameterInfo> pair = this.allParameters.FirstOrDefault(x => x.Key == parameterName);
                        // FirstOrDefault on a dictionary gives a default pair with a null Value
                        // when no key matches, so names that are not known parameters are skipped.
                        if (pair.Value != null)
                        {
                            this.selectedParameters.Remove(parameterName);
                            if (sourceProperty != null)
                            {
                                // num ends at the index of the first ParameterInfo with this name,
                                // and flag tells a match at the last position apart from no match,
                                // since num reaches Count - 1 in both cases. Example: names A, B,
                                // C and parameterName B leave num at 1 and flag true.
                                int num = -1;
                                bool flag = false;
                                foreach (ParameterInfo info2 in sourceProperty)
                                {
                                    num++;
                                    if (info2.Name == parameterName)
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                                if (flag)
                                {
                                    sourceProperty.RemoveAt(num);
                                }
                            }
                        }
                    }
                }
                // Saved even when sourceProperty is null, that is when LoadSelectedParameters
                // returned nothing.
                this.SaveSelectedParameters(sourceProperty);
            }
        }

        /// <summary>
        /// Returns the Name of each distinct column owning at least one selected cell, in the order
        /// columns first appear in SelectedCells rather than display order; two selected cells in
        /// one column give one name.
        /// </summary>
        internal List<string> GetSelectedColumnsNames()
        {
            List<string> list = new List<string>();
            foreach (DataGridViewColumn column in (from x in (from DataGridViewCell x in this.bidBrowser.dataGridView.SelectedCells
                                                              select x.OwningColumn).Distinct<DataGridViewColumn>()
                                                   select x).ToList<DataGridViewColumn>())
            {
                list.Add(column.Name);
            }
            return list;
        }

        public void RefreshData(Category category)
        {
            this.GetCurrentGridViewRows();
            // Clear empties the list object in place, so any other holder of the same reference,
            // such as the list passed to InitTypes or SetAllElememts, sees it empty too.
            this._allElements.Clear();
            foreach (Document document in this._allDocuments)
            {
                // WhereElementIsNotElementType keeps instances only, so element types of the
                // category are left out.
                foreach (Element element in new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    ElementInfoCS item = new ElementInfoCS(element, true);
                    // Documents are matched by PathName, so only elements whose document path
                    // equals the active document's stay editable.
                    if (this.commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                    {
                        item.ReadOnly = true;
                    }
                    this._allElements.Add(item);
                }
            }
            this.RefreshDataHEAVY(true);
        }

        /// <summary>
        /// Prepares all state for the browser and returns false only when the table builder yields
        /// no table. When elements is empty it fills that same list in place from the first id in
        /// categoryIds, so the caller's list gains the collected elements. When elements already
        /// holds items, collection and controller setup are skipped and only columns, category name
        /// and table are built.
        /// </summary>
        internal bool InitTypes(ExternalCommandData commandData, List<Document> allDocuments, List<PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS> elements, HashSet<int> categoryIds)
        {
            // Fresh containers here drop whatever an earlier call left behind.
            this._selectedCategories = new List<Category>();
            this._allElements = elements;
            this._allDocuments = allDocuments;
            this.commandData = commandData;
            this.selectedElements = new HashSet<PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS>();
            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();
            // allParameters is still empty here, so commonParameters starts as a separate, empty
            // dictionary.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            this.groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTableSpecific tableBuilder = new ElementsToDataTableSpecific(false);
            if (this._allElements.Count == 0)
            {
                string str = string.Empty;
                this.bidBrowser._controler = this.controler;
                // The progress display is hidden during collection and shown again once collection
                // ends.
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                // Only the first id in categoryIds is used, cast to BuiltInCategory to index the
                // active document's categories. The list is built with one entry, so Count is 1
                // for both checks below.
                List<Category> categories = new List<Category> { commandData.Application.ActiveUIDocument.Document.Settings.Categories[(BuiltInCategory)categoryIds.FirstOrDefault<int>()] };
                if (categories.Count == 1)
                {
                    Category category = categories.First<Category>();
                    // The category name goes into both XML file names, so each category keeps its
                    // own grouping and selected-parameter files; a category named Walls gives
                    // selectedParametersFilePreffix + Walls.xml.
                    str = category.Name;
                    this._selectedCategories.Add(category);
                }
                if (categories.Count > 0)
                {
                    // A controller of this type that already exists is reinitialised with the new
                    // file names; otherwise a new one is created.
                    ElementInfoControlerModify2 lc = this.controler as ElementInfoControlerModify2;
                    if (lc == null)
                    {
                        this.controler = new ElementInfoControlerModify2(this.groupingFilePreffix + this.selectedParametersFilePreffix + str + ".xml", this.selectedParametersFilePreffix + str + ".xml", null);
                    }
                    else
                    {
                        lc.Init(this.groupingFilePreffix + this.selectedParametersFilePreffix + str + ".xml", this.selectedParametersFilePreffix + str + ".xml");
                    }
                    // Set again after the branch because a new controller object may have been
                    // created there.
                    this.bidBrowser._controler = this.controler;
                    // Groups are read once after the controller is attached and then passed to
                    // every element's field initialisation.
                    ElementInfoCS.ElementFieldGroups groups = this.bidBrowser.GetSelectedGroups();
                    foreach (Category category in categories)
                    {
                        foreach (Document document in allDocuments)
                        {
                            FilteredElementCollector collector = new FilteredElementCollector(document);
                            foreach (Element element in collector.OfCategoryId(category.Id).WhereElementIsNotElementType())
                            {
                                ElementInfoCS elementInfo = new ElementInfoCS(element, false);
                                elementInfo.InitalizeFieldsByGroups(element, allDocuments, false, groups);
                                if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                                {
                                    elementInfo.ReadOnly = true;
                                }
                                // Added to the caller's list, which is the same object as
                                // _allElements from above.
                                elements.Add(elementInfo);
                            }
                        }
                    }
                    // RefreshSelectedParameters gets the same file name the controller was given.
                    this.RefreshSelectedParameters(this.selectedParametersFilePreffix + str + ".xml");
                    foreach (PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS elementInfo in elements)
                    {
                        this.selectedElements.Add(elementInfo);
                    }
                }
                Ac.Gui.Forms.Progress.Show(false);
            }
            // When no saved selection exists, default columns are built and saved, so the next
            // call finds a stored list.
            this._selectedParametersInfoList = this.LoadSelectedParameters();
            if (this._selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(from x in this._selectedParametersInfoList
                                                           select x.Name);
            }
            else
            {
                this._selectedParametersInfoList = this.DefaultColumnsInitialization(this._selectedParametersInfoList);
                this.SaveSelectedParameters(this._selectedParametersInfoList);
                this.selectedParameters = new List<string>(from x in this._selectedParametersInfoList
                                                           select x.Name);
            }
            this.AddSpecialColumns();
            // The Count of CategoryNames decides the title below: exactly one entry gives the
            // suffix " - " plus that name and a single-category flag, more than one gives an empty
            // suffix, and zero leaves both fields as they were.
            for (int j = 0; j < elements.Count; j++)
            {
                this.CategoryNames.Add(elements[j].Category);
            }
            if (this.CategoryNames.Count == 1)
            {
                this.CategoryName = " - " + this.CategoryNames.ElementAt<string>(0);
                this._isMultipleCategories = false;
            }
            else if (this.CategoryNames.Count > 1)
            {
                this.CategoryName = "";
                this._isMultipleCategories = true;
            }
            // The localized selected caption is the only column passed as a numeric up-down
            // column.
            HashSet<string> numericUpDownColumns = new HashSet<string>();
            numericUpDownColumns.Add(Ac.Mui.Localization.GetString("globalCaptionSelected"));
            this._dataTable = new System.Data.DataTable();
            this._dataTable.Columns.Add("GAPDISTANCE", typeof(string));
            // BuildTable receives the prepared table and its return value replaces _dataTable, so
            // a null result ends initialisation with false before the browser is initialised.
            this._dataTable = tableBuilder.BuildTable(elements, this.hiddenColumns, this.allParameters, this.commonParameters, allDocuments, this._dataTable, numericUpDownColumns);
            if (this._dataTable == null)
            {
                return false;
            }
            this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, controler, elements, allDocuments);
            this.bidBrowser.AfterConfigure += new EventHandler(this.bidBrowser.FillMoreElementInfoIfNeeded);
            // The element manager is created once per control; later calls keep the first instance
            // with the bidBrowser, commandData and panel it was given.
            if (this._bem == null)
            {
                this._bem = new BidBrowserElementManagerModify2(this.bidBrowser, "ZALTEZAElementHid", commandData, this.pnDynamicSection);
                this._bem.GenerateElementSelectionFunction();
            }
            return true;
        }

        /// <summary>
        /// Copies rows of newDataTable into the table bound to the grid, skipping rows the
        /// browser's current row filter rejects. Values go column by column by name, so a column
        /// missing from newDataTable or holding an incompatible value stays default through the
        /// empty catch and the row is still added. Nothing happens when the grid is not bound to a
        /// DataTable.
        /// </summary>
        public void AddNewDataRowsToGrid(System.Data.DataTable newDataTable)
        {
            try
            {
                System.Data.DataTable dataSource = this.bidBrowser.dataGridView.DataSource as System.Data.DataTable;
                if ((dataSource != null) && (dataSource.Columns != null))
                {
                    foreach (DataRow row in newDataTable.Rows)
                    {
                        if (this.bidBrowser.CheckRowFilter(row))
                        {
                            DataRow row2 = dataSource.NewRow();
                            foreach (DataColumn column in dataSource.Columns)
                            {
                                try
                                {
                                    row2[column.ColumnName] = row[column.ColumnName];
                                }
                                catch
                                {
                                }
                            }
                            dataSource.Rows.Add(row2);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" AddNewDataRowsToGrid(DataTable newDataTable)  ", exception);
            }
        }

        /// <summary>
        /// For each id, scans the bound table for a row whose hidden ElementInfoCS cell holds an
        /// element with that Id and removes it, then breaks, so at most one row goes per id. Ids
        /// with no matching row are ignored, and failures are logged rather than thrown.
        /// </summary>
        public void RemoveDataRowsFromGrid(HashSet<int> elementIdsForRemove)
        {
            try
            {
                System.Data.DataTable dataSource = this.bidBrowser.dataGridView.DataSource as System.Data.DataTable;
                foreach (int num in elementIdsForRemove)
                {
                    foreach (DataRow row in (IEnumerable)dataSource.Rows)
                    {
                        try
                        {
                            PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS elementInfo = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS;
                            if ((elementInfo != null) && (num == elementInfo.Id))
                            {
                                dataSource.Rows.Remove(row);
                                break;
                            }
                        }
                        catch (Exception exception)
                        {
                            DebugUtilities.WriteLine(" aaaa  ", exception);
                        }
                    }
                }
            }
            catch (Exception exception2)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception2);
            }
        }

        /// <summary>
        /// Accepts an element only when it is not an ElementType, has a category, and that
        /// category's integer id is a key of GetAllElementsCategories. Any exception is logged and
        /// counts as a rejection.
        /// </summary>
        public bool Check(Element element)
        {
            try
            {
                if (element is ElementType)
                {
                    return false;
                }
                if (element == null)
                {
                    return false;
                }
                if (element.Category == null)
                {
                    return false;
                }
                int integerValue = element.Category.Id.IntegerValue;
                Dictionary<int, Category> allElementsCategories = this.GetAllElementsCategories();
                bool flag = false;
                foreach (KeyValuePair<int, Category> pair in allElementsCategories)
                {
                    if (integerValue == pair.Key)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    return false;
                }
                return true;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return false;
        }

        /// <summary>
        /// Returns a category only when the elements span exactly one; zero or several categories,
        /// or an exception, give null.
        /// </summary>
        public Category GetSingleCategory()
        {
            try
            {
                Dictionary<int, Category> allElementsCategories = this.GetAllElementsCategories();
                if (allElementsCategories.Count == 1)
                {
                    return allElementsCategories.FirstOrDefault<KeyValuePair<int, Category>>().Value;
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return null;
        }

        /// <summary>
        /// Adds a row for e to _dataTable unless a row with the same UniqueId is already there, so
        /// repeated calls for one element add a single row. Values come from the element's
        /// parameters minus HiddenParameters, which is created empty on first use.
        /// </summary>
        internal void MAIN_DATATABLE_Add(Element e)
        {
            DataRow dataRowUniqueID = this.bidBrowser.GetDataRowUniqueID(this._dataTable, e.UniqueId);
            if (dataRowUniqueID == null)
            {
                Dictionary<string, Autodesk.Revit.DB.Parameter> pars = new Dictionary<string, Autodesk.Revit.DB.Parameter>();
                ElementInfoCS element = new ElementInfoCS(e, true);
                if (this.HiddenParameters == null)
                {
                    this.HiddenParameters = new HashSet<string>();
                }
                HashSet<string> parameterNamesAndValuesTEMP = ElementsToDataTable.GetParameterNamesAndValuesTEMP(this.HiddenParameters, pars, element);
                DataRow row = this._dataTable.NewRow();
                ElementsToDataTable.NewMethodOpeningsRow(true, pars, element, parameterNamesAndValuesTEMP, row);
                // Stores the same UniqueId that the duplicate check above is given.
                row[this.bidBrowser.UNIQUEID] = e.UniqueId;
                try
                {
                    // A table without an IS_VIRTUAL_ROW column throws here, and the empty catch
                    // lets the row be added anyway.
                    row["IS_VIRTUAL_ROW"] = false;
                }
                catch
                {
                }
                this._dataTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// With the flag false the current selection is used as is. With it true, selected whole
        /// rows give the selected elements, while no selected rows, for instance only single cells,
        /// give every element in the grid. This method itself returns null only after a logged
        /// exception.
        /// </summary>
        public List<PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS> GetSelectedElementInfoCSList(bool allGridDataIf1CellSetected)
        {
            try
            {
                if (!allGridDataIf1CellSetected)
                {
                    return this.GetSelectedElementInfoCSList();
                }
                if ((this.bidBrowser.dataGridView.SelectedRows != null) && (this.bidBrowser.dataGridView.SelectedRows.Count != 0))
                {
                    if (this.bidBrowser.dataGridView.SelectedRows.Count > 0)
                    {
                        return this.GetSelectedElementInfoCSList();
                    }
                }
                else
                {
                    return this.GetGridViewElementInfos();
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return null;
        }

        /// <summary>
        /// Reads the ElementInfoCS held in each row's ZALTEZAElementHid cell and keeps those whose
        /// Element is set, in grid order. DBNull cells are skipped; a null or non-ElementInfoCS
        /// value throws and the empty catch skips that row. Without the column the result is empty.
        /// </summary>
        public List<ElementInfoCS> GetGridViewElementInfos()
        {
            List<ElementInfoCS> list = new List<ElementInfoCS>();
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                try
                {
                    if ((this.bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid") && !(row.Cells["ZALTEZAElementHid"].Value is DBNull)) && (((PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value).Element != null))
                    {
                        list.Add((PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value);
                    }
                }
                catch
                {
                }
            }
            return list;
        }

        /// <summary>
        /// Fills _selectedCategories only when it is still null and both inputs are non-empty, so
        /// once InitTypes has created the list this call changes nothing. Each id is cast to
        /// BuiltInCategory and resolved against the first document only; ids that throw are skipped
        /// one at a time.
        /// </summary>
        public void SetSelectedCategories(List<Document> allDocuments, HashSet<ElementId> categories)
        {
            try
            {
                if (((allDocuments != null) && (allDocuments.Count > 0)) && ((categories != null) && ((categories.Count > 0) && (this._selectedCategories == null))))
                {
                    Document document = allDocuments[0];
                    this._selectedCategories = new List<Category>();
                    foreach (ElementId id in categories)
                    {
                        try
                        {
                            Category category = document.Settings.Categories[(BuiltInCategory)id.IntegerValue];
                            this._selectedCategories.Add(category);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }

        /// <summary>
        /// Reloads the saved column selection, swaps in shared-parameter matches, then
        /// reinitialises the browser with the current _dataTable; the table itself is not rebuilt
        /// here.
        /// </summary>
        public virtual void RefreshConfiguration()
        {
            this._selectedParametersInfoList = this.LoadSelectedParameters();
            this.RefreshParameterInfoForSharedParameters(this._selectedParametersInfoList);
            this.selectedParameters = new List<string>(from x in this._selectedParametersInfoList
                                                       select x.Name);
            this.AddSpecialColumns();
            this.bidBrowser.Init(this.commandData, this._dataTable, this.selectedParameters, controler);
        }

        /// <summary>
        /// Walks index i from 0 to allParameters.Count - 1 and replaces selected entry i with the
        /// allParameters entry of the same Name and ParameterId. Indices past the end of the
        /// selected list throw and the inner catch skips them; with 3 known parameters and 5
        /// selected, only selected entries 0 to 2 are examined.
        /// </summary>
        private void RefreshParameterInfoForSharedParameters(List<ParameterInfo> selectedParametersInfoList)
        {
            try
            {
                List<ParameterInfo> allParametersList = this.allParameters.Values.ToList<ParameterInfo>();
                if (this.allParameters != null)
                {
                    for (int i = 0; i < allParametersList.Count; i++)
                    {
                        try
                        {
                            ParameterInfo parameterInfo = selectedParametersInfoList[i];
                            if (parameterInfo != null)
                            {
                                ParameterInfo lParameterInfo = allParametersList.Find(
                                    (ParameterInfo x) =>
                                        (x.Name == parameterInfo.Name) &&
                                        (x.ParameterId == parameterInfo.ParameterId)
                                    );
                                // A selected entry is swapped for the matching name and ParameterId
                                // entry only when that entry has a ParameterId other than -1.
                                if ((lParameterInfo != null) && (lParameterInfo.ParameterId != -1))
                                {
                                    selectedParametersInfoList[i] = lParameterInfo;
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

        /// <summary>
        /// Compares integer category ids with _selectedCategories; an element without a category,
        /// or a null list, throws and is logged, giving false.
        /// </summary>
        public bool IsElementInSelectedCategories(Element element)
        {
            try
            {
                int integerValue = element.Category.Id.IntegerValue;
                foreach (Category category in this._selectedCategories)
                {
                    if (category.Id.IntegerValue == integerValue)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return false;
        }

        /// <summary>
        /// Writes el's values into both _dataTable and the grid's bound table. Read-only columns of
        /// the bound table are unlocked for the second write and locked again afterwards, so only
        /// columns that were read-only before end up read-only; _dataTable gets no such step.
        /// </summary>
        public void UpdateData(Element el)
        {
            try
            {
                ElementsToDataTable.UpdateData(el, ref this._dataTable);
                System.Data.DataTable dataSource = this.bidBrowser.dataGridView.DataSource as System.Data.DataTable;
                HashSet<string> updateParameters = new HashSet<string>();
                IEnumerator enumerator = dataSource.Columns.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataColumn current = (DataColumn)enumerator.Current;
                    if (current.ReadOnly)
                    {
                        current.ReadOnly = false;
                        updateParameters.Add(current.ColumnName);
                    }
                }
                ElementsToDataTable.UpdateData(el, ref dataSource);
                foreach (string str in updateParameters)
                {
                    dataSource.Columns[str].ReadOnly = true;
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }

        /// <summary>
        /// Rebuilds the element list through the saved sort and filter configuration. The file is
        /// looked up under the single selected category's name, or the shared multi-category name
        /// when zero or several are selected, and named after the current selection's
        /// ConfigurationName plus .xml. The new list is set before RefreshAllData redraws, and
        /// RefreshConfiguration runs last to reload the columns.
        /// </summary>
        public void RefreshAllDataFromSortFilter()
        {
            try
            {
                string categoryName = FormMultiConfigurationController._multiCategoryName;
                if (this._selectedCategories.Count == 1)
                {
                    categoryName = this._selectedCategories[0].Name;
                }
                DataSerializations.ElementFilter filter = null;
                DataSerializations.ElementFilterSelected selected = null;
                this.controler.GetFilter(out filter, out selected);
                SortFilterSerialization2 deserialize = FormMultiConfigurationController.SortFilterController.Deserialize(categoryName, selected.ConfigurationName + ".xml");
                List<PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS> list = new List<PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS>();
                this.ExtraxtElements(this.commandData, ref list, this._allDocuments, this._selectedCategories, deserialize);
                this.SetAllElememts(list);
                this.RefreshAllData(false);
                this.RefreshConfiguration();
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }

        public List<DataGridViewColumn> GetVisibleColumns()
        {
            return FormsUtilities.GetVisibleColumns(this.bidBrowser.dataGridView);
        }

        /// <summary>
        /// Orders visible column names by DisplayIndex, so the result follows what the user sees
        /// after dragging columns; columns A, B, C dragged into C, A, B give C, A, B.
        /// </summary>
        public List<string> GetVisibleColumnsNames()
        {
            return (from x in (from x in this.GetVisibleColumns()
                               select new { Column = x, Index = x.DisplayIndex }).ToList()
                    orderby x.Index
                    select x.Column.Name).ToList<string>();
        }

        public BidBrowserModify2 GetBidBrowser()
        {
            return this.bidBrowser;
        }

        /// <summary>
        /// Runs each time the grid menu opens: connection elements are prepared only when that menu
        /// item exists, and calculate value and copy value share one enabled result.
        /// </summary>
        protected virtual void GridContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.miDefineConnections != null)
            {
                this.PrepareElementsForDefineConnection();
            }
            this.miPaste.Enabled = this.SetMenuItemPaste();
            bool flag = this.SetMenuItemCalculateValue();
            this.miCalculateValue.Enabled = flag;
            this.menuItemCopyValue.Enabled = flag;
        }
    }
}
