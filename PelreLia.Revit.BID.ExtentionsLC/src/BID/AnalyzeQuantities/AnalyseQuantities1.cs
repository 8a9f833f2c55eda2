/*
 * Gathers every non-type element of the categories present in the current Revit selection, from
 * the active document and each document DocumentManager returns, and shows them in
 * FormAnalyseQuantities1 inside one transaction. GetData runs first: it derives the settings file
 * name and caption suffix from the selected categories, then fills the shared element collections.
 * The form may close asking for a pick, after which it is shown again, or for a reload, which
 * clears both collections and reruns GetData before a new form is built. The transaction is
 * committed only when the last form closes with OK, and is rolled back otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities
{
    public class AnalyseQuantities1
    {

        #region Поля
        /// <summary>
        /// Prefix of per-category settings file names: GetData builds prefix + category name +
        /// ".xml", so a selection of the Walls category gives spap_Walls.xml.
        /// </summary>
        public string selectedParametersFilePreffix = "spap_";
        /// <summary>
        /// Passed to the form's element browser and put in front of the settings file name in
        /// GetSelectedGroups; with spap_Walls.xml the grouping file becomes
        /// groupingap_spap_Walls.xml.
        /// </summary>
        public string groupingFilePreffix = "groupingap_";

        /// <summary>
        /// Used until GetData finds a selected element with a category; an empty selection leaves
        /// whatever value the field last had.
        /// </summary>
        private string categorySelectedParametersXmlFile = "_defaultSelectedParameters.xml";
        /// <summary>
        /// Category name appended to the window title; it is empty when several categories are
        /// selected, so no suffix is added.
        /// </summary>
        private string selectedCategoriesName = "";

        /// <summary>
        /// Filled by GetData and handed to the form; each collected entry also goes into
        /// _selectedElements, so Proceed clears both together before a reload.
        /// </summary>
        private List<ElementInfoCS> _allElements = new List<ElementInfoCS>();
        public Autodesk.Revit.DB.Document DbDocument;
        public UIDocument UiDocument;

        /// <summary>
        /// Элементы, выбранные на форме через параметры, но не обязательно выбранные в активном документе.
        /// </summary>
        private HashSet<ElementInfoCS> _selectedElements = new HashSet<ElementInfoCS>();

        /// <summary>
        /// Optional controller set before Proceed; when null, each round gets a new
        /// ElementInfoControlerAQ1 and GetSelectedGroups builds a temporary
        /// ElementInfoControlerModify2.
        /// </summary>
        public PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ElementInfoControlerModify2 FormController;
        /// <summary>
        /// When set, it is given to every new form, with IsLoaded cleared first.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController;

        private ExternalCommandData _commandData;
        private List<Document> _allDocuments;
        private Transaction _transaction;
        private Autodesk.Revit.DB.View _view;
        private FormAnalyseQuantities1 _form;
        private DataTable _allElementsDataTable;
        #endregion

        /// <summary>
        /// Uses the localized form title as the transaction name, with no controller and no
        /// schedule-column check.
        /// </summary>
        public void Proceed(ExternalCommandData commandData)
        {
            Proceed(commandData, Localization.GetString("FormAnalyseQuantities1"), null, false);
        }

        public void Proceed(ExternalCommandData commandData, string transactionName, ElementInfoControler controller, bool checkForScheduleColumns = false)
        {
            System.GC.Collect();

            bool isFormModeShowed = false;
            _commandData = commandData;
            _view = _commandData.View;

            DbDocument = _commandData.Application.ActiveUIDocument.Document;
            UiDocument = _commandData.Application.ActiveUIDocument;

            _allDocuments = DocumentManager.GetAllDocuments(DbDocument);

            // If collecting fails, the exception is already logged and the command ends before any
            // transaction exists, so nothing needs to be rolled back.
            if (!GetData())
                return;

            // One transaction spans every form round, so all that is done while any of the forms
            // is open is committed or rolled back as a whole.
            _transaction = new Transaction(DbDocument);
            _transaction.Start(transactionName);

            try
            {
                do
                {
                    _form = null;
                    // A new form is built on each round, while the same element collections are
                    // cleared and refilled between rounds.
                    _form = new FormAnalyseQuantities1(_commandData, this, categorySelectedParametersXmlFile);

                    _form.Text = transactionName;
                    if (!string.IsNullOrEmpty(selectedCategoriesName))
                        _form.Text = _form.Text + " - " + selectedCategoriesName;

                    if (FormController == null)
                        controller = new ElementInfoControlerAQ1();
                    else
                        controller = FormController;

                    if (FormMultiConfigurationController != null)
                    {
                        FormMultiConfigurationController.IsLoaded = false;
                        _form.FormMultiConfigurationController = FormMultiConfigurationController;
                    }

                    _form.elementBrowser.selectedParametersFilePreffix = this.selectedParametersFilePreffix;
                    _form.elementBrowser.groupingFilePreffix = this.groupingFilePreffix;

                    // Увеличение ширины окна при первом запуске формы. 
                    if ((!isFormModeShowed) && (_form.Width < 900))
                    {
                        _form.Width = 900;
                        isFormModeShowed = true;
                    }
                    _form.ShowSelectCategories = true;

                    _form.CheckForScheduleColumns = checkForScheduleColumns;

                    _form.ShowDialog(_allDocuments, _allElements, _selectedElements, categorySelectedParametersXmlFile, controller);

                    // A Pick exit closes the dialog so the user can pick one element in the active
                    // document; the exit code is reset and the same form is shown again, for as
                    // long as the user keeps picking.
                    while (_form.ExitCode == FormAnalyseQuantities1.ExitCodes.Pick)
                    {
                        MyElement.PickOne(UiDocument);
                        _form.ExitCode = FormAnalyseQuantities1.ExitCodes.Undefined;
                        _form.ShowDialog(true);
                    }

                    // Any exit other than Reload leaves the loop. On Reload, both collections are
                    // emptied and the loop condition reruns GetData; if that fails, the loop ends
                    // and the last form's DialogResult decides.
                    if (_form.ExitCode != FormAnalyseQuantities1.ExitCodes.Reload)
                        break;

                    _form.ExitCode = FormAnalyseQuantities1.ExitCodes.Undefined;
                    _allElements.Clear();
                    _selectedElements.Clear();

                } while (GetData());
                
                // Only DialogResult.OK commits; any other result, or an exception from the form,
                // reaches the rollback below.
                if (_form.DialogResult == DialogResult.OK)
                {
                    _transaction.Commit();
                    return;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Proceed(ExternalCommandData commandData, string transactionName, PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ElementInfoControler controller) ", e);
            }
            _transaction.RollBack();

        }


        public bool GetData()
        {
            try
            {
                var categories = new Dictionary<int, Category>();
                               
                // Distinct categories are keyed by their integer id, so several elements of one
                // category count once; elements without a category are skipped.
                foreach (Element e in UiDocument.Selection.Elements)
                {
                    if ((e != null) && (e.Category != null) && (e.Category.Id != null) && (!categories.ContainsKey(e.Category.Id.IntegerValue)))
                    {
                        categories.Add(e.Category.Id.IntegerValue, e.Category);
                        // The first distinct category names the settings file and caption and,
                        // when a default configuration exists, sets its category data; a second
                        // category switches to the shared default file. Walls alone give
                        // spap_Walls.xml and the caption Walls; walls with doors give
                        // spap__Default.xml and no caption.
                        if (categories.Count == 1)
                        {
                            categorySelectedParametersXmlFile = selectedParametersFilePreffix + e.Category.Name + ".xml";
                            selectedCategoriesName = e.Category.Name;

                            if ((FormController != null) && (FormController.DefaultConfiguration != null))
                                FormController.DefaultConfiguration.SetCategoryData(e.Category.Id.IntegerValue);

                        }
                        else
                        {
                            categorySelectedParametersXmlFile = selectedParametersFilePreffix + "_Default.xml";
                            selectedCategoriesName = "";
                        }
                    }
                }
                // Collects all elements of the found categories in every document, not only the
                // selected ones; an empty selection collects nothing and still returns true.
                GetElementInfoPartial(categories);
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaaa ", e);
            }
            // Reached only after a logged exception; false makes Proceed stop before the
            // transaction, or ends the reload loop.
            return false;
        }

        /// <summary>
        /// Walks the same categories and documents as GetElementInfoPartial, without reading the
        /// field groups.
        /// </summary>
        private void GetElementsFull(Dictionary<int, Category> categories)
        {
            foreach (KeyValuePair<int, Category> keyValuePair in categories)
            {
                // The category is resolved by id in the active document, and that one id filters
                // each document, linked ones included.
                ElementId categoryId = DocumentManager.GetCategory(this.DbDocument, keyValuePair.Key).Id;
                foreach (Document document in this._allDocuments)
                {
                    if (document == null)
                        continue;

                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    collector.OfCategoryId(categoryId).WhereElementIsNotElementType();

                    foreach (Element element in collector)
                    {
                        this.AddElementInfoCS2Collections(element);
                    }
                }
            }
        }

        /// <summary>
        /// Обианает все элементы категории, из которых часть в активном документе, часть во связанном(ых).
        /// Собирает по всем документам.
        /// </summary>
        /// <param name="categories"></param>
        private void GetElementInfoPartial(Dictionary<int, Category> categories)
        {
            // Read once per collection pass from the current filter.
            ElementInfoCS.ElementFieldGroups groups = GetSelectedGroups();

            foreach (KeyValuePair<int, Category> kvp in categories)
            {
                ElementId catidpair = DocumentManager.GetCategory(DbDocument, kvp.Key).Id;

                foreach (Document doc in _allDocuments)
                {
                    if (doc == null)
                        continue;

                    FilteredElementCollector selector = new FilteredElementCollector(doc);
                    selector.OfCategoryId(catidpair).WhereElementIsNotElementType();

                    foreach (Element element in selector)
                    {
                        AddPartialElementInfoCS2Collections(element, groups);
                    }
                }
            }
        }

        private void AddPartialElementInfoCS2Collections(Element element, ElementInfoCS.ElementFieldGroups agregatedFieldGroup)
        {
            ElementInfoCS elementInfo = new ElementInfoCS(element, true);

            // Elements whose document path differs from the active document's path are flagged
            // read-only.
            if (DbDocument.PathName != element.Document.PathName)
                elementInfo.ReadOnly = true;

            _allElements.Add(elementInfo);
            _selectedElements.Add(elementInfo);
        }

        /// <summary>
        /// Выгружает все данные об элементе.
        /// </summary>
        /// <param name="element"></param>
        private void AddElementInfoCS2Collections(Element element)
        {
            ElementInfoCS elementInfo = new ElementInfoCS(element, true);

            if (DbDocument.PathName != element.Document.PathName)
                elementInfo.ReadOnly = true;

            _allElements.Add(elementInfo);
            _selectedElements.Add(elementInfo);
        }

        /// <summary>
        /// Turns the group captions stored in the current filter into a flag set. Each caption that
        /// equals the current localized caption of a group adds that flag, any other string is
        /// ignored, and no selected filter yields None.
        /// </summary>
        private ElementInfoCS.ElementFieldGroups GetSelectedGroups()
        {
            ElementInfoCS.ElementFieldGroups fieldGroups = ElementInfoCS.ElementFieldGroups.None;

            ElementInfoControlerModify2 formController = null;

            // Without a caller's controller, a temporary one is built from the grouping and
            // settings file names, so this relies on GetData having set
            // categorySelectedParametersXmlFile first.
            if (FormController == null)
                formController = new ElementInfoControlerModify2(groupingFilePreffix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            else
                formController = FormController;

            PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter filter;
            ElementFilterSelected filterSelected;
            formController.GetFilter(out filter, out filterSelected);


            if (filterSelected != null)
                foreach (string group in filterSelected.Groups)
                {
                    if (group == Localization.GetString("globalCaptionArchitectural"))
                        fieldGroups = fieldGroups | ElementInfoCS.ElementFieldGroups.Architectural;

                    if (group == Localization.GetString("globalCaptionCommon"))
                        fieldGroups = fieldGroups | ElementInfoCS.ElementFieldGroups.Common;

                    if (group == Localization.GetString("globalCaptionHost"))
                        fieldGroups = fieldGroups | ElementInfoCS.ElementFieldGroups.Host;

                    if (group == Localization.GetString("globalCaptionMechanical"))
                        fieldGroups = fieldGroups | ElementInfoCS.ElementFieldGroups.Mechanical;

                    if (group == Localization.GetString("globalCaptionCosts"))
                        fieldGroups = fieldGroups | ElementInfoCS.ElementFieldGroups.Cost;

                    if (group == Localization.GetString("globalCaptionAssembly"))
                        fieldGroups = fieldGroups | ElementInfoCS.ElementFieldGroups.Assembly;

                }

            return fieldGroups;
        }



    }
}
