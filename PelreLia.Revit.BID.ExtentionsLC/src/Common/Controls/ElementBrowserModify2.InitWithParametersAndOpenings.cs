/*
 * Sets up a Revit element grid control: it loads or creates the saved list of visible parameter
 * columns, builds a DataTable from the given elements, and passes that table, the column names and
 * the controler to bidBrowser. The Init, InitOpenings, InitOpenings2 and InitCutOpening entry
 * points share instance state: commandData, the element and document lists, allParameters,
 * commonParameters, hiddenColumns, selectedParameters and _dataTable. Each entry point fills the
 * column list before it calls the browser's matching Init, because the browser receives that list
 * as an argument. InitFromEmptySelection lets the user pick categories, swaps in a controler tied
 * to per-category files, then collects the elements. A menu handler adds parameters to the
 * selected elements inside a Revit SubTransaction and refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.BID;
using PelreLia.Revit.BID.ExtentionsLC.Common.Normatives;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        #region ElementBrowserModify2
        /// <summary>
        /// Stores the parameters file name, creates a default controler if none exists yet, shows
        /// the two generic buttons and subscribes this control's handlers to browser and grid
        /// events. Each call adds another subscription, so calling it twice makes every handler run
        /// twice per event.
        /// </summary>
        public virtual void Init(String specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }

            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Ac.Mui.Localization.GetString("globalCaptionSelectParameters");
            bidBrowser.GenericButton.Click += new EventHandler(GenericButton_Click);

            bidBrowser.GenericButton1.Visible = true;
            bidBrowser.GenericButton1.Text = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
            bidBrowser.GenericButton1.Click += new EventHandler(GenericButton1_Click);

            bidBrowser.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            bidBrowser.BeforeDelete += new EventHandler(bidBrowser_BeforeDelete);
            bidBrowser.AfterDelete += new EventHandler(bidBrowser_AfterDelete);
            bidBrowser.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);

            bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);
            bidBrowser.RowDeleted += new DataRowChangeEventHandler(bidBrowser_RowDeleted);
            bidBrowser.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
            bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            bidBrowser.DataGridView.CellBeginEdit +=new DataGridViewCellCancelEventHandler(DataGridView_CellBeginEdit);
            bidBrowser.DataGridView.DataError += new DataGridViewDataErrorEventHandler(DataGridView_DataEror);

            // Menu items are set up last, after the handlers and buttons are in place.
            InitalizeMenuItems();
        }
        /// <summary>
        /// Adds parameters to the elements behind the selected grid rows. It works only when the
        /// control sits on a MODIFY2_TEST form, and it needs the rows to cover at most one
        /// category. With a library location set, the work goes through NormativeData inside a
        /// SubTransaction. Without one, GeneralParameterCreatorForm is opened as a dialog.
        /// </summary>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            // Any other host form makes the handler do nothing, without a message.
            MODIFY2_TEST form = this.FindForm() as MODIFY2_TEST;
            if (form == null)
                return;

            List<ElementInfoCS> sel = GetSelectedElementInfoCSList();
            if (sel != null && sel.Count > 0)
            {
                List<Element> elements = new List<Element>();
                // Collects distinct category ids. For example, three wall rows give one id and may
                // proceed, while a wall and a door give two ids and are refused below. Rows whose
                // element has no category still add their element but add no id.
                HashSet<Int32> catIds = new HashSet<Int32>();
                foreach (ElementInfoCS einfo in sel)
                {
                    if (einfo != null && einfo.Element != null)
                    {
                        elements.Add(einfo.Element);
                        if (einfo.Element.Category != null && einfo.Element.Category.Id != null)
                        {
                            if (!catIds.Contains(einfo.Element.Category.Id.IntegerValue))
                            {
                                catIds.Add(einfo.Element.Category.Id.IntegerValue);
                            }
                        }
                    }
                }

                if (catIds.Count > 1)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneCartegory"),
                                    Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (form.LibraryLocation != null)
                {
                    // The SubTransaction is created on the active document before the try, so the
                    // catch block can roll it back whichever step throws.
                    SubTransaction trans = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                    try
                    {
                        // The selected rows' one category picks the data files. Rows without a
                        // category give none: nothing is started and the method returns below
                        // without opening either form.
                        if (catIds.Count == 1)
                        {
                            trans.Start();
                            // NormativeData gets the single category id and every collected
                            // element, and ManageData runs with the "PV_M_" prefix and the menu
                            // caption as title.
                            NormativeData data = new NormativeData(commandData, form.LibraryLocation);
                            data.CategoryId = catIds.First();
                            data.Elements = elements;
                            var title = Ac.Mui.Localization.GetString("menuItemShowGeneralParameterCreationForm");
                            var result = data.ManageData("PV_M_", title);
                            if (result == Result.Succeeded)
                            {
                                // The document is regenerated both before and after the grid
                                // reloads. RefreshAllData therefore reads values that are already
                                // regenerated, and the commit follows a final regeneration.
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                RefreshAllData(false);
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                SubTransactionUtilities.Commit(trans);
                            }
                            else
                                SubTransactionUtilities.RollBack(trans);
                            return;
                        }
                    }
                    catch
                    {
                        // An exception rolls back the SubTransaction and is not rethrown. The user
                        // gets no message and the grid is not refreshed.
                        SubTransactionUtilities.RollBack(trans);
                    }
                    return;
                }

                GeneralParameterCreatorForm generalParameterCreatorForm = new
                GeneralParameterCreatorForm(commandData, Ac.Mui.Localization.GetString("commandCreateParametes"), elements, true);
                // The grid is reloaded only when the dialog closes with OK. Cancelling leaves the
                // rows as they were.
                if (generalParameterCreatorForm.ShowDialog() != DialogResult.OK)
                    return;

                RefreshAllData(false);
            }
            else
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOneDataRow"),
                                Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Like Init(string), but first makes sure a saved column list exists. It falls back to
        /// defaultParametersList and saves it as the new file. Init(string) runs at the end in
        /// every case.
        /// </summary>
        public virtual void InitWithDefaultSelectedParameters(String specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            try
            {
                // A load that throws is treated the same as a missing file, so the defaults are
                // written instead.
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            catch
            {
                _selectedParametersInfoList = null;
            }

            if (_selectedParametersInfoList != null)
            {
                // Grid columns are matched by Name, so the saved entries must carry the
                // column names.
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
            }
            else
            {
                try
                {
                    // The defaults are written before they are adopted. If the write throws,
                    // _selectedParametersInfoList becomes null and selectedParameters keeps its
                    // previous value.
                    SaveSelectedParameters(defaultParametersList);
                    _selectedParametersInfoList = defaultParametersList;
                    selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
                }
                catch
                {
                    _selectedParametersInfoList = null;
                }
            }

            Init(specifiedParametersFileName);
        }

        /// <summary>
        /// Finds where the first separator sits in a menu item collection. It returns 0 both when
        /// there is no separator and when the separator is the first item, so callers cannot tell
        /// those two cases apart.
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
        /// Marks on _bem that a delete has finished. BeforeDelete resets the flag, so the flag
        /// stays false while a delete is in progress. Both handlers dereference _bem, which this
        /// file creates in InitOpenings2.
        /// </summary>
        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = true;
        }
        protected virtual void bidBrowser_BeforeDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = false;
        }

        /// <summary>
        /// Reloads the column list for the given file. Unlike InitWithDefaultSelectedParameters, an
        /// exception from the load is not caught here. A missing list is replaced by
        /// DefaultColumnsInitialization, called with null, and that result is saved right away so
        /// the next load finds it. The special columns are added after the names are set.
        /// </summary>
        public virtual void RefreshSelectedParameters(String specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
            }

            AddSpecialColumns();
        }
        /// <summary>
        /// Convenience overload that passes no category dialog, so an empty element list makes the
        /// full overload create its own SelectCategoryModify2.
        /// </summary>
        public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            return this.Init(form, commandData, allDocuments, elements, selectedElements, null);
        }
        /// <summary>
        /// Builds the grid table from the elements and hands it to bidBrowser. It returns false
        /// when the user cancels the category dialog or when the table cannot be built.
        /// allParameters and hiddenColumns start empty, and commonParameters starts as an empty
        /// copy. All three are filled through BuildTable.
        /// </summary>
        public virtual bool Init(System.Windows.Forms.Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 formSelectCategory)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<String, ParameterInfo>();
            hiddenColumns = new HashSet<String>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
            // With no elements, the user picks a category instead. The picked elements replace the
            // list and are added to the caller's selectedElements set, which this control also
            // keeps as a reference.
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
                    foreach (ElementInfoCS e in elements)
                    {
                        selectedElements.Add(e);
                    }
                }
                else
                {
                    return false;
                }
            }

            {
                // HiddenParameters is created lazily, so BuildTable always receives a set, even an
                // empty one.
                if (HiddenParameters == null)
                {
                    HiddenParameters = new HashSet<String>();
                }
            }

            _dataTable = elementsToDataTable.BuildTable(
                                                        elements,
                                                        hiddenColumns,
                                                        HiddenParameters,
                                                        ref allParameters,
                                                        ref commonParameters,
                                                        allDocuments,
                                                        AddBidGoupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            try
            {
                // The controler may also prepare the table. Only controlers that implement
                // IBidBrowserDataProceeder do so, and their exceptions are logged and ignored, so
                // the browser still gets the unprepared table.
                IBidBrowserDataProceeder proceeder = (controler as IBidBrowserDataProceeder);

                if (proceeder != null)
                {
                    proceeder.PrepareBidBrowserData(_dataTable, ref allParameters);
                }
            }
            catch(Exception exc)
            {
                DebugUtilities.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", exc);
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }

        /// <summary>
        /// Opening variant that shows a table the caller has already built (dtEPP) instead of
        /// building one here. It still stores the elements and documents, resets the parameter
        /// dictionaries and loads or creates the saved column list. It also sets the category
        /// caption before the browser is initialised.
        /// </summary>
        public virtual bool InitOpenings(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, DataTable dtEPP, ref String selectedCategory, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, bool useModlessBem = false)
        {
            this.commandData = commandData;
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<String, ParameterInfo>();
            hiddenColumns = new HashSet<String>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            this._selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                // When a saved list loads, the visible columns are reset to Family, Type and Name.
                // The loaded entries remain in _selectedParametersInfoList.
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
                selectedParameters.Clear();
                selectedParameters.Add("Family");
                selectedParameters.Add("Type");
                selectedParameters.Add("Name");

            }
            else
            {

                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
                
            }
            
            AddSpecialColumns();


            // CategoryNames is added to on each call and is not cleared in this method, so it also
            // keeps entries from earlier calls.
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            // With exactly one entry the caption suffix becomes " - " followed by that entry. With
            // more than one the suffix is empty and the multiple-categories flag is set. With
            // none, both keep their previous values.
            if (CategoryNames.Count == 1)
            {
                this.CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                this.CategoryName = "";
                _isMultipleCategories = true;
            }

            // These two identifier columns are hidden in every opening view.
            hiddenColumns.Add("ZALTEZAElementHid");
            hiddenColumns.Add("ZALTEZAElementHIDParameters");
            bidBrowser.InitOpenings(
                                commandData,
                                dtEPP,
                                selectedParameters,
                                controler,
                                commandData.Application.ActiveUIDocument.Document,
                                SelectedLinkedDocumentInformationData);

            return true;
        }

        /// <summary>
        /// Opening variant that builds its own table from the prepared element-row pairs in
        /// dTuples. It sets up the element manager once and marks the internal columns as hidden.
        /// It then gives the browser the openings, relations and extra info before initialising it
        /// in opening mode.
        /// </summary>
        public virtual bool InitOpenings2(
                                    ExternalCommandData commandData,
                                    List<Document> allDocuments,
                                    List<ElementInfoCS> elements,
                                    HashSet<ElementInfoCS> selectedElements,
                                    HashSet<int> categoryIds,
                                    List<Tuple<ElementInfoCS, DataRow>> dTuples,
                                    ref String selectedCategory,
                                    List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
                                    List<OpeningInfo> allOpenings,
                                    DataTable ElementRelations = null,
                                    DataTable AditionalInfo = null,
                                    bool useModlessBem = false)
        {
            this.commandData = commandData;
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<String, ParameterInfo>();
            hiddenColumns = new HashSet<String>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            this._selectedParametersInfoList = LoadSelectedParameters();  
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
            }
            else
            {

                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
                
            }
            
            AddSpecialColumns();


            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            if (CategoryNames.Count == 1)
            {
                this.CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                this.CategoryName = "";
                _isMultipleCategories = true;
            }


            // A fresh, empty hidden-parameter set is passed, so HiddenParameters is not applied to
            // this table.
            HashSet<string> hiddenParameters = new HashSet<string>();

            // BuildTableOpenings2 fills allParameters, commonParameters and groupingParameters
            // through ref, and it can add names to hiddenColumns. The Contains checks below
            // therefore only add the names that are still missing.
            _dataTable = elementsToDataTable.BuildTableOpenings2(dTuples, hiddenColumns, hiddenParameters, ref allParameters, ref commonParameters,
                allDocuments, false, true, ref groupingParameters);

            // The element manager is created only once per control instance and keyed on the
            // ZALTEZAElementHid column. Later calls reuse it, so the delete handlers keep working
            // with the same object.
            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());
                _bem.GenerateElementSelectionFunction();
            }

            // Internal columns that hold ids, opening data, row visibility, virtual-row and
            // change-type markers are hidden. They remain in the table for the browser's own use.
            if (!hiddenColumns.Contains("ZALTEZAElementHid"))
            {
                hiddenColumns.Add("ZALTEZAElementHid");
            }

            if (!hiddenColumns.Contains("ZALTEZAElementHIDParameters"))
            {
                hiddenColumns.Add("ZALTEZAElementHIDParameters");
            }

            if (!hiddenColumns.Contains(bidBrowser.UNIQUEID))
            {
                hiddenColumns.Add(bidBrowser.UNIQUEID);
            }

            if (!hiddenColumns.Contains("OpeningInfo"))
            {
                hiddenColumns.Add("OpeningInfo");
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }

            if (!hiddenColumns.Contains("PelreLiaHasWHParam"))
            {
                hiddenColumns.Add("PelreLiaHasWHParam");
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.VIRTUAL_ROW))
            {
                hiddenColumns.Add(GlobalConstantsBid.VIRTUAL_ROW);
            }

            if (!hiddenColumns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                hiddenColumns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            // These are assigned before InitOpenings, so the browser has the openings, relations
            // and additional info available while it sets itself up.
            bidBrowser.allOpenings = allOpenings;
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;
            // Category selection is hidden in this mode, because the rows come from the supplied
            // tuples.
            bidBrowser.GenericButton1.Visible = false;
            bidBrowser.InitOpenings(
                                commandData,
                                _dataTable,
                                selectedParameters,
                                controler,
                                commandData.Application.ActiveUIDocument.Document,
                                SelectedLinkedDocumentInformationData);

            return true;
        }

        /// <summary>
        /// Cut-opening variant. It loads or creates the column list, sets the category caption and
        /// hides the internal columns. It then calls the browser's InitCutOpening with whatever
        /// _dataTable currently holds, because no table is built in this method.
        /// </summary>
        public virtual bool InitCutOpening(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, List<String> defaultVisibleParametersCutOpening)
        {
            this.commandData = commandData;
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<String, ParameterInfo>();
            hiddenColumns = new HashSet<String>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            this._selectedParametersInfoList = LoadSelectedParameters();  
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
            }
            else
            {
                // Without a saved list, the defaults are the insulation thickness and insulation
                // type built-in parameters. Their names are the Revit labels from LabelUtils, and
                // their ids are the enum values cast to int. This list is saved right away.
                _selectedParametersInfoList = new List<ParameterInfo>();
                ParameterInfo parameterInfo = new ParameterInfo(LabelUtils.GetLabelFor(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS), StorageType.String);
                parameterInfo.ParameterId = (int)BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS;
                ParameterInfo parameterInfo2 = new ParameterInfo(LabelUtils.GetLabelFor(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE), StorageType.String);
                parameterInfo2.ParameterId = (int)BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE;
                _selectedParametersInfoList.Add(parameterInfo);
                _selectedParametersInfoList.Add(parameterInfo2);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<String>(_selectedParametersInfoList.Select(a => a.Name));
            }
            
            AddSpecialColumns();


            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            if (CategoryNames.Count == 1)
            {
                this.CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                this.CategoryName = "";
                _isMultipleCategories = true;
            }

            // Internal columns for element ids, virtual and visible-row markers, shape state,
            // unique ids, pairing, selection and cut-out data are hidden from the user.
            if (!hiddenColumns.Contains("ZALTEZAElementHid"))
            {
                hiddenColumns.Add("ZALTEZAElementHid");
            }

            if (!hiddenColumns.Contains("ZALTEZAElementHIDParameters"))
            {
                hiddenColumns.Add("ZALTEZAElementHIDParameters");
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName);
            }

            if (!hiddenColumns.Contains(bidBrowser.VIRTUAL_ROW))
            {
                hiddenColumns.Add(bidBrowser.VIRTUAL_ROW);
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }

            if (!hiddenColumns.Contains("globalCaptionOriginalShape"))
            {
                hiddenColumns.Add("globalCaptionOriginalShape");
            }

            if (!hiddenColumns.Contains("globalCaptionShapeLock"))
            {
                hiddenColumns.Add("globalCaptionShapeLock");
            }

            if (!hiddenColumns.Contains(bidBrowser.UNIQUEID))
            {
                hiddenColumns.Add(bidBrowser.UNIQUEID);
            }

            if (!hiddenColumns.Contains("COPseudoUID"))
            {
                hiddenColumns.Add("COPseudoUID");
            }

            if (!hiddenColumns.Contains("Selected"))
            {
                hiddenColumns.Add("Selected");
            }

            if (!hiddenColumns.Contains("PelreLiaElementPair"))
            {
                hiddenColumns.Add("PelreLiaElementPair");
            }

            if (!hiddenColumns.Contains("PelreLiaCutOut"))
            {
                hiddenColumns.Add("PelreLiaCutOut");
            }
            // The saved column names are appended to the caller's list in place, after its own
            // defaults. Nothing removes duplicates, so a name present in both lists appears twice.
            defaultVisibleParametersCutOpening.AddRange(selectedParameters);
            bidBrowser.InitCutOpening(
                                commandData,
                                _dataTable,
                                defaultVisibleParametersCutOpening,
                                controler,
                                commandData.Application.ActiveUIDocument.Document);

            return true;
        }
        
        /// <summary>
        /// Rebuilds _dataTable from the elements and documents stored by the earlier Init calls. It
        /// uses the current hiddenColumns and fills the parameter dictionaries through ref. It
        /// returns false when no table can be built, and in that case the browser is not touched.
        /// </summary>
        protected bool InitData()
        {
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
            _dataTable = elementsToDataTable.BuildTable(_allElements,
                                                        hiddenColumns,
                                                        ref allParameters,
                                                        ref commonParameters,
                                                        _allDocuments,
                                                        false,
                                                        true,
                                                        ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
            return true;
        }

        /// <summary>
        /// Asks the user for one or more categories and collects their elements into the caller's
        /// list through ref. It returns true when the prompt is confirmed, even when no category
        /// was picked and the list is empty. It returns false on cancel, and in that case elements
        /// is left unchanged.
        /// </summary>
        protected virtual bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            // A full garbage collection runs before the category prompt opens.
            GC.Collect();

            ModifyElementsCategories mec = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document, null, _selectedCategories);
            mec.multiSelect = true;
            bool res = mec.PromptSelectCategoryWithCategoryGroupingTabs();
            if (res == true)
            {
                List<Category> selCats = mec.selectedCategories;
                _selectedCategories = new List<Category>();
                elements = new List<ElementInfoCS>();
                if (selCats != null && selCats.Count > 0)
                {
                    this.selectedCategories.Clear();
                    foreach (Category c in selCats)
                    {
                        try
                        {
                            _selectedCategories.Add(c);
                            try
                            {
                                // selectedCategories is keyed by category name. A second category
                                // with the same name throws, and the exception is logged. That
                                // category still stays in _selectedCategories.
                                selectedCategories.Add(c.Name, c);
                            }
                            catch (Exception exc)
                            {
                                DebugUtilities.WriteLine(exc);
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (_selectedCategories.Count == 1)
                    {
                        _isMultipleCategories = false;
                        // A single category gets its own files. For example, with the prefixes
                        // "S_" and "G_" and the category Walls, the parameters file is
                        // "S_Walls.xml" and the grouping file is "G_S_Walls.xml". Several
                        // categories share "S_Default.xml" instead.
                        String fileName = selectedParametersFilePreffix + _selectedCategories[0].Name + ".xml";
                        // A new controler replaces the previous one, and it is pushed into the
                        // browser before the column list is refreshed. Both then work from the
                        // same file names.
                        controler = new ElementInfoControlerModify2(groupingFilePreffix + fileName, fileName, null);
                        bidBrowser._controler = controler;
                        _specifiedParametersFileName = fileName;
                        this.RefreshSelectedParameters(fileName);
                        this.tabControlPropertyGroups_SelectedIndexChanged(_selectedCategories[0].Name, null);
                    }
                    else
                    {
                        _isMultipleCategories = true;
                        String fileName = selectedParametersFilePreffix + "Default.xml";
                        controler = new ElementInfoControlerModify2(groupingFilePreffix + fileName, fileName, null);
                        bidBrowser._controler = controler;
                        _specifiedParametersFileName = fileName;
                        this.RefreshSelectedParameters(fileName);
                        this.tabControlPropertyGroups_SelectedIndexChanged("", null);
                    }

                    // The browser's chosen field groups control which element data is read for
                    // each category. That is why the groups are read only after the controler and
                    // columns have been refreshed.
                    ElementInfoCS.ElementFieldGroups elementFieldGroups = bidBrowser.GetSelectedGroups();

                    foreach (Category c in _selectedCategories)
                    {
                        DocumentManager.GetCategoryPartialElementInfoCS(allDocuments, c, ref elements, elementFieldGroups);
                    }

                }
                return true;
            }

            return false;
        }

        #endregion ElementBrowserModify2
    }
}
