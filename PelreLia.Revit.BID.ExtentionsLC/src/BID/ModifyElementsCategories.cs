/*
 * Gathers the categories present in a document and in the documents
 * DocumentManager.GetAllDocuments returns for it, and lets the user pick one or more of them in a
 * FormShowData grid dialog. Static helpers (ChooseCategory, GetGroupedAvailableCategories,
 * IsElementOfModelCategory) scan categories and elements and feed a flat or tabbed DataTable whose
 * columns are named by the static field-name strings. Instance prompts read their options from
 * public fields set before the call, attach this object's grid handlers to the dialog, and write
 * the picked categories into selectedCategories. The grid handlers share the _selectedRows
 * snapshot and the optional SavedConfiguration combo, which FormMultiConfigurationController
 * refills for the current row's category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using Ac.Gui.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.BID
{
    /// <summary>
    /// Set the public fields, then call PromptSelectCategory or
    /// PromptSelectCategoryWithCategoryGroupingTabs; each call starts selectedCategories as a new
    /// empty list and returns true only when that list ends up non-empty.
    /// </summary>
    public class ModifyElementsCategories
    {
        #region Static Fields
        /// <summary>
        /// Column names shared by every DataTable built here and by all grid cell lookups:
        /// CategoryElement holds the Category object itself, Selection the bool check box and
        /// Category the display name. Renaming one means the tables and the lookups in every
        /// handler must change together.
        /// </summary>
        private static string CategoryElement_FieldName = "CategoryElement";
        private static string Selection_FieldName = "Selection";
        private static string Category_FieldName = "Category";

        /// <summary>
        /// Category ids that GetModelCategories counts as model categories even when they fail its
        /// bound-parameters-and-subcategories test. Only Contains is called on it, so the order has
        /// no effect.
        /// </summary>
        static readonly int[] additionalCategoryIds = new int[] { (int)BuiltInCategory.OST_Areas, (int)BuiltInCategory.OST_BoundaryConditions, -2000340, (int)BuiltInCategory.OST_Entourage, (int)BuiltInCategory.OST_Lines, -2000560, (int)BuiltInCategory.OST_Rooms, (int)BuiltInCategory.OST_MEPSpaces, -2005204, -2005210, -2005200, (int)BuiltInCategory.OST_Sheets, (int)BuiltInCategory.OST_Assemblies, -2008043, (int)BuiltInCategory.OST_Grids };
        /// <summary>
        /// Category ids that GetGroupedAvailableCategories puts in the analytical group. This test
        /// runs before the AllowsBoundParameters test, so a listed id goes to the analytical group
        /// and not to the model or annotation group.
        /// </summary>
        static readonly int[] analyticalCategoryIds = new int[] { -2009630, -2009632, -2009644, -2009631, -2009633, -2009635, -2009634, -2009636, -2009637, -2009635, -2009639, -2009643, -2009641, -2009642, -2009640, (int)BuiltInCategory.OST_BoundaryConditions, -2005204, -2005207, -2005206, -2005205, -2005210, -2005216, -2005211, -2005212, -2005215, -2005218, -2005214, -2005217, -2005213, -2005200, -2005203, -2005202, -2005201 };
        /// <summary>
        /// Process-wide cache filled by the first GetModelCategories call. Every later call returns
        /// it unchanged, whatever Categories collection it is given.
        /// </summary>
        static Dictionary<int, string> _modelCategoryIds = null;
        #endregion // Static Fields

        #region Public Fields
        /// <summary>
        /// Output of the instance prompts; replaced by a new empty list at the start of each call.
        /// </summary>
        public List<Category> selectedCategories;
        /// <summary>
        /// When false, the dialogs behave like a radio list: selection changes and typed letters
        /// clear every check box and check only the current row.
        /// </summary>
        public bool multiSelect;
        /// <summary>
        /// Categories to show checked when the dialog opens. SetFormData matches them by Name,
        /// while SelectRow, used only when the list holds exactly one entry, matches by Id.
        /// </summary>
        public List<Category> preselectedCategories;
        /// <summary>
        /// When non-empty, restricts the offered categories to these integer ids. The ids are also
        /// cast to BuiltInCategory to label the ones reported missing.
        /// </summary>
        public HashSet<int> categoryIds;
        /// <summary>
        /// Ids from categoryIds that the grouped filter has found so far. Nothing here clears it,
        /// so ids carry over between calls on the same instance.
        /// </summary>
        HashSet<int> _foundCategoriesIds;
        /// <summary>
        /// Ids of categories to leave out of the lists; null means none are excluded.
        /// </summary>
        public List<int> excludedCategoryIds;
        /// <summary>
        /// Dialog title; null keeps the localized default title.
        /// </summary>
        public string caption;

        // this controller will offer configurations for all categories via UI
        public MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Combo box that the prompts create and place in the dialog when
        /// FormMultiConfigurationController is set; ProceedFormMultiConfigurationController fills
        /// it for each category.
        /// </summary>
        public System.Windows.Forms.ComboBox SavedConfiguration;

        /// <summary>
        /// When true, GetGroupedAvailableCategories skips categories whose AllowsBoundParameters is
        /// false.
        /// </summary>
        public bool retrieveCategoriesWichOnlyAllowParameterBinding = false;
        /// <summary>
        /// When true, categories are grouped without checking that any element of them exists in
        /// the documents.
        /// </summary>
        public bool DoNotCheckForElementsInModel = false;

        /// <summary>
        /// Optional callback that the instance PromptSelectCategory hands to ChooseCategory. It
        /// receives the first qualifying element of a category, and setting Cancel keeps that
        /// category out of the list for that document.
        /// </summary>
        public CancelEventHandler CheckElementCategory = null;

        /// <summary>
        /// Document every instance method gathers categories from and labels missing ids against.
        /// </summary>
        private Document _document;
        #endregion // Public Fields

        #region Constructor

        /// <summary>
        /// Leaves the filter and preselection fields null; set them before prompting.
        /// </summary>
        public ModifyElementsCategories(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Stores catsIds and selectedCategories as references, so later changes the caller makes
        /// to those collections are seen by the prompt.
        /// </summary>
        public ModifyElementsCategories(Document document, HashSet<int> catsIds, List<Category> selectedCategories)
        {
            _document = document;
            categoryIds = catsIds;
            preselectedCategories = selectedCategories;
        }
        #endregion // Constructor

        #region Public Methods

        /// <summary>
        /// Returns category names mapped to categories for the active document, with no exclusions
        /// and no callback.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(ExternalCommandData commandData)
        {
            return ChooseCategory(commandData.Application.ActiveUIDocument.Document, null);
        }

        /// <summary>
        /// Converts the chosen categories to their integer ids. An entry that throws is skipped,
        /// and an empty set comes back when nothing is found.
        /// </summary>
        public static HashSet<int> ChooseCategoryIds(ExternalCommandData commandData)
        {
            var categories = ChooseCategory(commandData.Application.ActiveUIDocument.Document);
            var idsCategory = new HashSet<int>();

            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    try
                    {
                        idsCategory.Add(cat.Value.Id.IntegerValue);
                    }
                    catch
                    {
                    }
                }
            }

            return idsCategory;
        }

        /// <summary>
        /// Splits the categories of all related documents into model, annotation and analytical
        /// dictionaries keyed by category name. The three ref arguments are replaced by new
        /// dictionaries, so their incoming contents are discarded. A category is analytical if its
        /// id is in analyticalCategoryIds, otherwise model when AllowsBoundParameters is true,
        /// otherwise annotation. Example: a category outside the analytical list with
        /// AllowsBoundParameters false ends up in annotationCategories. Excluded ids and names
        /// already placed in any group are skipped, so each name appears in at most one group.
        /// </summary>
        public static void GetGroupedAvailableCategories(Document document, List<int> excludedCategoryIds, ref Dictionary<string, Category> modelCategories, ref Dictionary<string, Category> annotationCategories, ref Dictionary<string, Category> analyticalCategories, bool retrieveCategoriesWichOnlyAllowParameterBinding, bool DoNotCheckForElementsInModel)
        {
            modelCategories = new Dictionary<string, Category>();
            annotationCategories = new Dictionary<string, Category>();
            analyticalCategories = new Dictionary<string, Category>();

            var docs = PelreLia.Revit.BID.ExtentionsLC.Common.DocumentManager.GetAllDocuments(document);
            // Category map keyed by integer id that also covers subcategories; the first document
            // that supplies an id wins.
            var categories = GetCategoriesFromDocuments(docs);

            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    // With the parameter-binding filter on, only categories that allow bound
                    // parameters go on. A null category also passes this test.
                    if (!retrieveCategoriesWichOnlyAllowParameterBinding || (cat.Value == null || cat.Value.AllowsBoundParameters))
                    {
                        #region BEGIN MAKE CHECK IF CAT HAVE ELEMENTS IN MODEL

                        // Element check: a category is grouped only once a document yields an
                        // element of it that is not an ElementType and whose own category id is a
                        // defined BuiltInCategory value.
                        if (!DoNotCheckForElementsInModel)
                        {
                            foreach (var d in docs)
                            {
                                if (d != null)
                                {
                                    var collector = new FilteredElementCollector(d);
                                    // Collects every element of this category in the document,
                                    // instances and types alike; the ElementType test below
                                    // discards the types.
                                    var elements = collector.WherePasses(new ElementCategoryFilter(cat.Value.Id)).ToList();

                                    if (elements != null)
                                    {
                                        foreach (var element in elements)
                                        {
                                            if (element != null)
                                            {
                                                if (!(element is ElementType))
                                                {
                                                    if (element.Category != null && element != null && Enum.IsDefined(typeof(BuiltInCategory), element.Category.Id.IntegerValue))
                                                    {
                                                        //check again because we are looking in different documents
                                                        if (modelCategories.ContainsKey(cat.Value.Name) ||
                                                            annotationCategories.ContainsKey(cat.Value.Name) ||
                                                            analyticalCategories.ContainsKey(cat.Value.Name) ||
                                                            (excludedCategoryIds != null && (excludedCategoryIds == null || excludedCategoryIds.Contains(cat.Value.Id.IntegerValue))))
                                                        {
                                                            // The first qualifying element adds the category,
                                                            // and the next one reaches this check and ends the
                                                            // element loop for this document. An excluded id
                                                            // ends it at once. Later documents still run the
                                                            // scan, but they stop here too.
                                                            break;
                                                        }
                                                        else if (analyticalCategoryIds.Contains(cat.Value.Id.IntegerValue))
                                                        {
                                                            analyticalCategories.Add(cat.Value.Name, cat.Value);
                                                        }
                                                        else if (cat.Value.AllowsBoundParameters)
                                                        {
                                                            modelCategories.Add(cat.Value.Name, cat.Value);
                                                        }
                                                        else if (!cat.Value.AllowsBoundParameters)
                                                        {
                                                            annotationCategories.Add(cat.Value.Name, cat.Value);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion // END MAKE CHECK IF CAT HAVE ELEMENTS IN MODEL
                        else
                        {
                            // Without the element check, each category whose id is a defined
                            // BuiltInCategory value is classified straight away. An exception
                            // thrown while reading a category skips that category.
                            try
                            {
                                // Ids that are not values of BuiltInCategory fail Enum.IsDefined
                                // and are left out.
                                if (cat.Value != null && Enum.IsDefined(typeof(BuiltInCategory), cat.Value.Id.IntegerValue))
                                {
                                    if (!(modelCategories.ContainsKey(cat.Value.Name) ||
                                    annotationCategories.ContainsKey(cat.Value.Name) ||
                                    analyticalCategories.ContainsKey(cat.Value.Name)))
                                    {
                                        if (excludedCategoryIds == null ||
                                        (excludedCategoryIds != null && !excludedCategoryIds.Contains(cat.Value.Id.IntegerValue)))
                                        {
                                            if (analyticalCategoryIds.Contains(cat.Value.Id.IntegerValue))
                                            {
                                                analyticalCategories.Add(cat.Value.Name, cat.Value);
                                                continue;
                                            }
                                            else if (cat.Value.AllowsBoundParameters)
                                            {
                                                modelCategories.Add(cat.Value.Name, cat.Value);
                                                continue;
                                            }
                                            else if (cat.Value.AllowsBoundParameters)
                                            {
                                                continue;
                                            }
                                            annotationCategories.Add(cat.Value.Name, cat.Value);
                                            continue;
                                        }
                                    }
                                    continue;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the category lists of the given documents into one map keyed by integer id,
        /// adding each top-level category and then its subcategories. An id already present is
        /// skipped, and a parent whose id is present has its subcategories skipped too, so the
        /// first document in the list decides which Category object an id maps to. Null documents
        /// and categories are ignored, and an exception skips the rest of that category or of its
        /// subcategory loop. A null or empty list gives an empty map.
        /// </summary>
        private static Dictionary<int, Category> GetCategoriesFromDocuments(List<Document> docs)
        {
            var dictCategories = new Dictionary<int, Category>();

            if (docs != null && docs.Count > 0)
            {
                foreach (var doc in docs)
                {
                    if (doc != null)
                    {
                        Categories cats = doc.Settings.Categories;
                        foreach (Category cat in cats)
                        {
                            try
                            {
                                if (cat == null || (cat != null && cat.Id != null && dictCategories.ContainsKey(cat.Id.IntegerValue)))
                                {
                                    continue;
                                }
                                else
                                {
                                    if (cat.Id != null)
                                    {
                                        dictCategories.Add(cat.Id.IntegerValue, cat);
                                    }

                                    if (cat.SubCategories != null && cat.SubCategories.Size > 0)
                                    {
                                        try
                                        {
                                            foreach (Category sb in cat.SubCategories)
                                            {
                                                if (sb != null)
                                                {
                                                    if (!(sb == null || (sb != null && sb.Id != null && dictCategories.ContainsKey(sb.Id.IntegerValue))))
                                                    {
                                                        if (sb.Id != null)
                                                        {
                                                            dictCategories.Add(sb.Id.IntegerValue, sb);
                                                        }
                                                    }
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
                    }
                }
            }

            return dictCategories;
        }


        /// <summary>
        /// Returns, by category name, each category of the related documents that has an element
        /// passing IsElementOfModelCategory and is not excluded. For each category it walks the
        /// elements only until the first one that passes. Example: a category whose elements are
        /// all ElementTypes yields no entry, since none passes. When CheckElementCategory sets
        /// Cancel for that first element, the category is not added from this document, but another
        /// document can still add it.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(Document document, List<int> excludedCategoryIds = null, CancelEventHandler CheckElementCategory = null)
        {
            var docs = PelreLia.Revit.BID.ExtentionsLC.Common.DocumentManager.GetAllDocuments(document);
            var dictCategoriesByName = new Dictionary<string, Category>();
            var dictCategoriesById = new Dictionary<int, object>();

            // Documents are walked in the order DocumentManager.GetAllDocuments returns them, and
            // the first document that supplies a name wins.
            foreach (var doc in docs)
            {
                if (doc != null)
                {
                    Categories cats = doc.Settings.Categories;
                    foreach (Category cat in cats)
                    {
                        if (cat != null)
                        {
                            var collector = new FilteredElementCollector(doc);
                            // Collects all elements of this category, both instances and types;
                            // the ElementType ones fail the model-category test below.
                            var elements = collector.WherePasses(new ElementCategoryFilter(cat.Id)).ToList();

                            if (elements != null)
                            {
                                foreach (var element in elements)
                                {
                                    if (element != null)
                                    {
                                        bool shouldExit = false;


                                        // The element's own category decides, compared against the
                                        // model-category cache built on the very first call.
                                        if (element.Category != null && element != null && IsElementOfModelCategory(element, element.Document.Settings.Categories))
                                        {

                                            if (!dictCategoriesByName.ContainsKey(element.Category.Name))
                                            {
                                                if ((excludedCategoryIds == null || !excludedCategoryIds.Contains(element.Category.Id.IntegerValue)))
                                                {
                                                    if (CheckElementCategory != null)
                                                    {
                                                        var e = new CancelEventArgs(false);
                                                        // The element is passed as the sender, so the
                                                        // handler can inspect it before setting Cancel.
                                                        CheckElementCategory(element, e);
                                                        if (e.Cancel)
                                                        {
                                                            // Cancel leaves the element loop for this category
                                                            // in this document without adding it; other
                                                            // qualifying elements of the same category here are
                                                            // not tried.
                                                            break;
                                                        }
                                                    }

                                                    dictCategoriesByName.Add(element.Category.Name, element.Category);
                                                    dictCategoriesById.Add(element.Category.Id.IntegerValue, element);
                                                }
                                            }

                                            // Whether the category was new, already present or
                                            // excluded, one qualifying element settles it for this
                                            // document.
                                            shouldExit = true;
                                        }

                                        if (shouldExit)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return dictCategoriesByName;
        }

        /// <summary>
        /// Shortcut to the overload below, using the active document.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(ExternalCommandData commandData, ref List<Element> allElements)
        {
            return ChooseCategory(commandData.Application.ActiveUIDocument.Document, ref allElements);
        }
       

        /// <summary>
        /// Runs the same scan as ChooseCategory without exclusions or callback, and also appends to
        /// allElements the first qualifying element of each newly added category, so the list gains
        /// one element per returned name. allElements must be non-null, and its existing entries
        /// are kept.
        /// </summary>
        public static Dictionary<string, Category> ChooseCategory(Document document, ref List<Element> allElements)
        {
            var docs = PelreLia.Revit.BID.ExtentionsLC.Common.DocumentManager.GetAllDocuments(document);
            var dictCategoriesByName = new Dictionary<string, Category>();
            var dictCategoriesById = new Dictionary<int, object>();

            foreach (var doc in docs)
            {
                if (doc != null)
                {
                    Categories cats = doc.Settings.Categories;

                    if (cats != null)
                    {
                        foreach (Category cat in cats)
                        {
                            if (cat != null)
                            {
                                var collector = new FilteredElementCollector(doc);
                                var elements = collector.WherePasses(new ElementCategoryFilter(cat.Id)).ToList();

                                if (elements != null)
                                {
                                    foreach (var element in elements)
                                    {
                                        bool shouldExit = false;

                                        if (element != null)
                                        {
                                            if (element.Category != null && element != null && IsElementOfModelCategory(element, element.Document.Settings.Categories))
                                            {
                                                if (!dictCategoriesByName.ContainsKey(element.Category.Name))
                                                {
                                                    dictCategoriesByName.Add(element.Category.Name, element.Category);
                                                    dictCategoriesById.Add(element.Category.Id.IntegerValue, element);
                                                    allElements.Add(element);
                                                }
                                                shouldExit = true;
                                            }

                                            if (shouldExit)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            return dictCategoriesByName;
        }

        /// <summary>
        /// True when the element has a category, is not an ElementType, and its category id is in
        /// the cached model set from GetModelCategories. The categories argument is used only while
        /// that cache is still empty.
        /// </summary>
        public static bool IsElementOfModelCategory(Element element, Categories categories)
        {
            if (element.Category != null)
            {
                if (element is ElementType)
                {
                    return false;
                }
                else
                {
                    return GetModelCategories(categories).Keys.Contains(element.Category.Id.IntegerValue);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds on first use the id-to-name map of model categories: those that allow bound
        /// parameters and can take subcategories, plus any id in additionalCategoryIds. Only the
        /// top-level categories of the given collection are examined. Example: a category with
        /// AllowsBoundParameters true but CanAddSubcategory false is included only when its id is
        /// listed in additionalCategoryIds.
        /// </summary>
        static Dictionary<int, string> GetModelCategories(Categories cats)
        {
            if (_modelCategoryIds == null)
            {
                _modelCategoryIds = new Dictionary<int, string>();

                foreach (Category cat in cats)
                {
                    if ((cat.AllowsBoundParameters && cat.CanAddSubcategory) ||
                        additionalCategoryIds.Contains(cat.Id.IntegerValue))
                    {
                        _modelCategoryIds.Add(cat.Id.IntegerValue, cat.Name);
                    }

                }
            }

            return _modelCategoryIds;
        }

        /// <summary>
        /// Static single-table prompt. It offers the categories from ChooseCategory, narrowed to
        /// categoryIds when given, in a grid sorted by name, and returns the rows the user
        /// highlighted; there are no check boxes, because the table has no Selection column.
        /// selectedCats is set to a new list first, so it is not null on return, and the result is
        /// true when it holds at least one entry.
        /// </summary>
        public static bool PromptSelectCategory(Document document, out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null, List<int> excludedCategoryIds = null, string caption = null)
        {
            selectedCats = new List<Category>();
            var found = ChooseCategory(document, excludedCategoryIds);
            if (found != null && found.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                var dictCategories = new Dictionary<string, Category>();
                foreach (var item in found)
                {
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        dictCategories.Add(item.Key, item.Value);
                    }
                }

                if (dictCategories != null && dictCategories.Count > 0)
                {
                    found.Clear();
                    found = dictCategories;
                }
                else
                {
                    // Reached when none of the requested ids is among the found categories. The
                    // message lists the label of every requested id, and the cleared result skips
                    // the dialog, so the method returns false.
                    var missingCategories = "";

                    foreach (int catId in categoryIds)
                    {
                        // Casting an int to an enum does not fail, so an id outside
                        // BuiltInCategory is passed to GetLabelFor as it is.
                        var builtCat = (BuiltInCategory)catId;
                        var label = Utilities.Utilities.GetLabelFor(document, builtCat);
                        missingCategories += (" - " + label + "\n");
                    }

                    MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), missingCategories), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    found.Clear();
                }
            }

            if (found != null && found.Count > 0)
            {
                // Two columns only: the Category object and its display name, with rows sorted by
                // name through the default view.
                var dict = new DataTable();
                dict.Columns.Add(CategoryElement_FieldName, typeof(Category));
                dict.Columns.Add(Category_FieldName);

                foreach (var item in found)
                {
                    dict.Rows.Add(item.Value, item.Key);
                }

                dict.DefaultView.Sort = Category_FieldName;

                System.GC.Collect();

                string capt = Localization.GetString("globalCaptionSelectCategories");
                if (caption != null)
                {
                    capt = caption;
                }

                var catCaption = Localization.GetString("globalCaptionCategory");

                //check if we have to stop the progress
                bool isInProrgess = Progress.IsShown;
                // Progress is hidden while the modal dialog is up and shown again afterwards only
                // if it was visible before.
                Progress.Hide();

                var form = new FormShowData(dict.DefaultView, capt, DataGridViewSelectionMode.FullRowSelect, new bool[] { false, true }, new int[] { 10, 300 }, new string[] { CategoryElement_FieldName, catCaption });
                form.EnableDoubleClick();
                form.dataGrid.MultiSelect = multiSelect;
                form.Width = 300;
                // In single mode the selection message is hidden, and the single-category title
                // replaces the default caption unless a caption was given.
                if (!multiSelect)
                {
                    if (caption == null)
                    {
                        form.Text = Localization.GetString("SelectCategoryForm");
                    }
                    form._msg.Visible = false;
                }

                var result = form.ShowDialog();
                //show again the progress if we needed to hide it
                if (isInProrgess)
                {
                    Progress.Show(false);
                }

                Category selectedCat = null;
                if (result == DialogResult.OK)
                {
                    // Reads the highlighted rows. In multi mode, categories whose Id is already in
                    // the list are not added again; in single mode the first highlighted row is
                    // returned at once. A row that throws is skipped by the empty catch.
                    var selectedRows = form.dataGrid.SelectedRows;
                    if (selectedRows != null)
                    {
                        foreach (DataGridViewRow row in selectedRows)
                        {
                            try
                            {
                                if (multiSelect)
                                {
                                    selectedCat = row.Cells[CategoryElement_FieldName].Value as Category;
                                    if (!(selectedCats.Any(x => x.Id == selectedCat.Id)))
                                    {
                                        selectedCats.Add(selectedCat);
                                    }
                                }
                                else
                                {
                                    selectedCat = row.Cells[CategoryElement_FieldName].Value as Category;
                                    selectedCats.Add(selectedCat);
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
        /// ShowDataAfterShown handler, attached only when preselectedCategories is set. It checks
        /// each row whose category Name equals a preselected Name, then rebuilds the table with
        /// checked rows first and names ascending, so the preselection sits at the top. Example:
        /// rows Doors, Walls, Windows with Walls preselected become Walls, Doors, Windows. The new
        /// table replaces the old one in the form's grouped tables and is bound to the grid, and
        /// the column setup and configuration combo are applied again.
        /// </summary>
        private void SetFormData(object sender, EventArgs e)
        {
            try
            {
                var f = sender as FormShowData;
                if (f != null)
                {
                    foreach (DataGridViewRow r in f.dataGrid.Rows)
                    {
                        var cat = r.Cells[CategoryElement_FieldName].Value as Category;
                        if (cat != null)
                        {
                            bool found = false;
                            foreach (var item in preselectedCategories)
                            {
                                if (item.Name == cat.Name)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (found)
                            {
                                r.Cells[Selection_FieldName].Value = true;
                            }
                            else
                            {
                                r.Cells[Selection_FieldName].Value = false;
                            }
                        }
                    }

                    // Only a grid bound to a DataView is reordered; anything else skips the rest.
                    var source = f.dataGrid.DataSource as DataView;
                    if (source != null)
                    {
                        // Sorts the view, then copies its rows in view order into an unsorted
                        // clone, so the physical row order keeps that ordering after rebinding.
                        source.Sort = Selection_FieldName + " DESC, " + Category_FieldName + " ASC";
                        var dt = source.Table.Clone();
                        dt.DefaultView.Sort = "";

                        foreach (DataRowView rw in source)
                        {
                            var row = dt.NewRow();
                            foreach (DataColumn col in dt.Columns)
                            {
                                row[col.ColumnName] = rw[col.ColumnName];
                            }
                            dt.Rows.Add(row);
                        }

                        if (f._groupedTabels != null)
                        {
                            // Finds, by reference, the tab key whose table is the one just sorted.
                            // When the form has no grouped tables, or none of them is this table,
                            // the key is null and the map is left alone.
                            var tabKey = f._groupedTabels.FirstOrDefault(x => x.Value == source.Table).Key;
                            if (tabKey != null)
                            {
                                f._groupedTabels[tabKey] = dt;
                            }
                        }

                        f.dataGrid.DataSource = null;
                        f.dataGrid.DataSource = dt.DefaultView;

                        // Column settings are applied to the new binding, and the configuration
                        // combo is refreshed for the current row even before the form reports
                        // itself loaded.
                        SetFormFields(ref f);
                        ProceedFormMultiConfigurationController(f.dataGrid, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Prepares a grid that has all three columns. It hides the Category object column,
        /// localizes the name header, makes every column read-only except the Selection check box,
        /// fills the width, and subscribes f_SetStatisticsEvent. Only callers whose tables include
        /// a Selection column use it.
        /// </summary>
        private void SetFormFields(ref FormShowData f)
        {
            f.SetStatisticsEvent += new EventHandler(f_SetStatisticsEvent);

            f.dataGrid.Columns[CategoryElement_FieldName].Visible = false;
            f.dataGrid.Columns[CategoryElement_FieldName].HeaderText = "";

            f.dataGrid.Columns[Selection_FieldName].HeaderText = "";
            f.dataGrid.Columns[Category_FieldName].HeaderText = Localization.GetString("globalCaptionCategory");

            f.dataGrid.ReadOnly = false;

            f.dataGrid.Columns[CategoryElement_FieldName].Visible = false;

            foreach (DataGridViewColumn col in f.dataGrid.Columns)
            {
                col.ReadOnly = true;
            }

            // Only the check box column stays editable, and dataGrid_KeyPress relies on the name
            // column being read-only for its letter search.
            f.dataGrid.Columns[Selection_FieldName].ReadOnly = false;

            f.dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            f.dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // Each width assignment sits in its own try, so a failure there does not stop the
            // remaining setup.
            try
            {
                f.dataGrid.Columns[Selection_FieldName].Width = 50;
            }
            catch
            {
            }
            try
            {
                f.dataGrid.Columns[Selection_FieldName].Width = 50;
            }
            catch
            {
            }
            try
            {
                f.dataGrid.Columns[Selection_FieldName].Width = 50;
            }
            catch
            {
            }
            f.dataGrid.Columns[Selection_FieldName].SortMode = DataGridViewColumnSortMode.Automatic;
        }

        /// <summary>
        /// Records the highlighted rows when the mouse is released, for
        /// dataGrid_CurrentCellDirtyStateChanged to act on.
        /// </summary>
        private void dataGrid_MouseUp(object sender, MouseEventArgs e)
        {
            var dgv = sender as DataGridView;

            if (dgv != null)
            {
                SetSelectedRows(dgv);
            }
        }

        /// <summary>
        /// Replaces _selectedRows with a fresh snapshot of dgv.SelectedRows; an exception is logged
        /// and leaves whatever was collected so far.
        /// </summary>
        void SetSelectedRows(DataGridView dgv)
        {
            try
            {
                _selectedRows = new List<DataGridViewRow>();

                foreach (DataGridViewRow row in dgv.SelectedRows)
                {
                    _selectedRows.Add(row);
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Snapshot of the highlighted rows from the last mouse release; it is set to null once it
        /// has been applied to a check-box click.
        /// </summary>
        private List<DataGridViewRow> _selectedRows;

        /// <summary>
        /// Applies one check-box click to every highlighted row. It acts when the snapshot has more
        /// than one row, the edited cell is in the Selection column, and the clicked row belongs to
        /// the snapshot. The new value is the opposite of the clicked cell's Value, read before
        /// CommitEdit below. Example: three rows highlighted and the clicked one unchecked gives
        /// true, so all three become checked. The snapshot is then dropped, so it is applied only
        /// once.
        /// </summary>
        private void dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {

            var dgv = sender as DataGridView;

            if (dgv != null)
            {
                if (_selectedRows != null && _selectedRows.Count > 1 && dgv.CurrentCell.OwningColumn.Name == Selection_FieldName)
                {
                    int currentRowIdx = dgv.CurrentCell.RowIndex;
                    bool isPreviousSelected = false;
                    foreach (var selectedRow in _selectedRows)
                    {
                        if (selectedRow.Index == currentRowIdx)
                        {
                            isPreviousSelected = true;
                            break;
                        }
                    }

                    if (isPreviousSelected)
                    {
                        bool nextValue = !((bool)dgv.Rows[currentRowIdx].Cells[Selection_FieldName].Value);
                        foreach (var selectedRow in _selectedRows)
                        {
                            selectedRow.Cells[Selection_FieldName].Value = nextValue;
                        }
                        _selectedRows = null;
                    }
                }

                // Committing at once pushes the check-box change into the bound row instead of
                // waiting until the cell loses focus.
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Clears the form's message text whenever the form raises its statistics event.
        /// </summary>
        void f_SetStatisticsEvent(object sender, EventArgs e)
        {
            var f = sender as FormShowData;
            if (f != null)
            {
                f._msg.Text = "";
            }
        }

        /// <summary>
        /// Attached only in single mode, so that moving the selection also moves the check mark.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            SetMultiSelection(sender);
        }

        /// <summary>
        /// Refreshes SavedConfiguration for the current row's category. It runs only when the
        /// controller is set and the form reports itself loaded, unless forced. The first combo
        /// entry's Files text becomes the localized all-data caption and is selected. Then the
        /// saved grouping file for the category is read, and the entry whose display text equals
        /// its ConfigurationName is selected. Any exception is logged and leaves the selection as
        /// it stands; a null deserialization result is one such case.
        /// </summary>
        private void ProceedFormMultiConfigurationController(object sender, bool forceConfigurations = false)
        {
            try
            {
                var dgv = sender as DataGridView;

                if (dgv != null && FormMultiConfigurationController != null)
                {
                    var form = dgv.FindForm() as FormShowData;

                    if (form != null)
                    {
                        if (form._isLoded || forceConfigurations)
                        {
                            Category cat = null;

                            if (dgv.CurrentCell == null)
                            {
                                // With no current cell the first row is used, and an empty grid
                                // throws here, which the catch logs.
                                cat = dgv.Rows[0].Cells[CategoryElement_FieldName].Value as Category;
                            }
                            else
                            {
                                cat = dgv.CurrentCell.OwningRow.Cells[CategoryElement_FieldName].Value as Category;
                            }

                            FormMultiConfigurationController.SetSavedConfiguration(SavedConfiguration, cat);

                            var dv = SavedConfiguration.DataSource as DataView;
                            if (dv != null && dv.Count > 0)
                            {
                                dv[0]["Files"] = Localization.GetString("globalCaptionGetAllData");
                                // AcceptChanges marks the renamed entry as unchanged in its table.
                                dv.Table.AcceptChanges();

                                SavedConfiguration.SelectedIndex = 0;

                                // The file name is grouping_ plus FilePrefix plus the category
                                // name plus .xml; for example, prefix P and category Walls read
                                // grouping_PWalls.xml.
                                var loadingItem = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), "grouping_" + FormMultiConfigurationController.FilePrefix + cat.Name + ".xml") as ElementFilterSelected;

                                for (int i = 0; i < SavedConfiguration.Items.Count; i++)
                                {
                                    var item = SavedConfiguration.Items[i] as DataRowView;

                                    if (item[SavedConfiguration.DisplayMember].ToString() == loadingItem.ConfigurationName)
                                    {
                                        SavedConfiguration.SelectedIndex = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Once the form has loaded, single mode turns the check boxes into a radio set: all are
        /// cleared and, when setNewValue is true, the current row is checked. In both modes the
        /// configuration combo is then refreshed for the current row.
        /// </summary>
        void SetMultiSelection(object sender, bool setNewValue = true)
        {
            try
            {
                var dgv = sender as DataGridView;
                if (dgv != null)
                {
                    var form = dgv.FindForm() as FormShowData;
                    if (form != null)
                    {
                        if (form._isLoded)
                        {
                            if (!multiSelect)
                            {
                                foreach (DataGridViewRow row in dgv.Rows)
                                {
                                    row.Cells[Selection_FieldName].Value = false;
                                }

                                if (setNewValue)
                                {
                                    dgv.CurrentCell.OwningRow.Cells[Selection_FieldName].Value = true;
                                }
                            }

                            ProceedFormMultiConfigurationController(sender);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Keyboard handler that replaces the form's own one. Space toggles the current row's check
        /// box. Characters from '0' upward jump to the next visible row whose name starts with that
        /// character, ignoring case, and wrap to the top. Space is below '0', so it does not
        /// trigger the search.
        /// </summary>
        private void dataGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGridView;

                if (e.KeyChar == ' ')
                {
                    // setNewValue false clears the boxes in single mode without checking this row,
                    // leaving the toggle below to set it.
                    SetMultiSelection(sender, false);

                    try
                    {
                        // In single mode this row was just cleared, so the toggle leaves exactly
                        // this row checked; in multi mode it simply flips the row.
                        dataGrid.CurrentRow.Cells[Selection_FieldName].Value = !(bool)dataGrid.CurrentRow.Cells[Selection_FieldName].Value;
                    }
                    catch
                    {
                    }
                }

                if (e.KeyChar >= '0')
                {
                    var columnFound = dataGrid.Columns[Category_FieldName];
                    var findField = columnFound.Name;

                    // The search runs only while the name column is read-only, which SetFormFields
                    // ensures; otherwise the key is left to the cell.
                    if (columnFound.ReadOnly)
                    {
                        // Only the upper-cased first character of the key and of each name are
                        // compared. A row with an empty name throws, and the catch logs it.
                        var keyPress = e.KeyChar.ToString().ToUpper()[0];
                        var curRow = dataGrid.SelectedCells[0].RowIndex;
                        var rCount = dataGrid.RowCount;

                        // First pass: the rows after the current one.
                        for (int i = curRow + 1; i < rCount; i++)
                        {
                            if (dataGrid.Rows[i].Visible)
                            {
                                string t = dataGrid.Rows[i].Cells[findField].Value.ToString().ToUpper();
                                char k = t[0];
                                if (k == keyPress)
                                {
                                    dataGrid.CurrentCell = dataGrid.Rows[i].Cells[findField];
                                    // In single mode the found row is also checked; in multi mode
                                    // only the combo refresh runs.
                                    SetMultiSelection(sender, !multiSelect);
                                    return;
                                }
                            }
                        }

                        // Second pass from the top, which also reaches the current row. Example:
                        // rows Doors, Walls, Windows with Walls current; W finds Windows, and W
                        // again wraps to Walls.
                        for (int i = 0; i < rCount; i++)
                        {
                            if (dataGrid.Rows[i].Visible)
                            {
                                string t = dataGrid.Rows[i].Cells[findField].Value.ToString().ToUpper();
                                char k = t[0];
                                if (k == keyPress)
                                {
                                    dataGrid.CurrentCell = dataGrid.Rows[i].Cells[findField];
                                    SetMultiSelection(sender, !multiSelect);
                                    return;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" dataGrid_KeyPress(object sender, KeyPressEventArgs e) ", ex);
            }
        }

        /// <summary>
        /// Tabbed prompt. It groups the available categories into model, annotation and analytical
        /// tabs, filters each group by categoryIds, and lets the user check categories. It can stop
        /// with a message listing the missing ids when none of categoryIds has been found. In multi
        /// mode every checked row of every tab is returned; in single mode the first checked grid
        /// row is returned.
        /// </summary>
        public bool PromptSelectCategoryWithCategoryGroupingTabs()
        {
            selectedCategories = new List<Category>();
            var modelCategories = new Dictionary<string, Category>();
            var annotationCategories = new Dictionary<string, Category>();
            var analyticalCategories = new Dictionary<string, Category>();

            GetGroupedAvailableCategories(_document, excludedCategoryIds, ref modelCategories, ref annotationCategories, ref analyticalCategories, retrieveCategoriesWichOnlyAllowParameterBinding, DoNotCheckForElementsInModel);

            if ((modelCategories != null && modelCategories.Count > 0) || (annotationCategories != null && annotationCategories.Count > 0) || (analyticalCategories != null && analyticalCategories.Count > 0))
            {
                // Shared across the three filter calls: a group without matches adds the requested
                // ids not yet found, and a group with matches removes the ids it found.
                List<int> missingCategoriesIds = new List<int>();
                if (modelCategories != null && categoryIds != null && categoryIds.Count > 0)
                {
                    modelCategories = CheckAndFilterCategoriesWithGivenCategoryList(modelCategories, ref missingCategoriesIds);
                }

                if (annotationCategories != null && categoryIds != null && categoryIds.Count > 0)
                {
                    annotationCategories = CheckAndFilterCategoriesWithGivenCategoryList(annotationCategories, ref missingCategoriesIds);
                }

                if (analyticalCategories != null && categoryIds != null && categoryIds.Count > 0)
                {
                    analyticalCategories = CheckAndFilterCategoriesWithGivenCategoryList(analyticalCategories, ref missingCategoriesIds);
                }

                // The message appears only if no requested id has been found at all. Example:
                // categoryIds {A, B}, the model group holds A, and the annotation group holds
                // neither. The model call records A as found, the annotation call lists B as
                // missing and empties that group, and because A was found the dialog opens with
                // only the model tab showing A.
                if (categoryIds != null && categoryIds.Count > 0)
                {
                    if (_foundCategoriesIds == null ||
                        (_foundCategoriesIds != null && _foundCategoriesIds.Count == 0))
                    {
                        if (missingCategoriesIds != null && missingCategoriesIds.Count > 0)
                        {
                            var missingCategories = "";

                            foreach (int catId in missingCategoriesIds)
                            {
                                var builtCat = (BuiltInCategory)catId;
                                var label = Utilities.Utilities.GetLabelFor(_document, builtCat);
                                missingCategories += (" - " + label + "\n");
                            }

                            if (!string.IsNullOrWhiteSpace(missingCategories))
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), missingCategories), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                                // Returning here skips the dialog entirely, leaving
                                // selectedCategories empty.
                                return false;
                            }
                        }
                    }
                }

                if (modelCategories != null && modelCategories.Count > 0 || annotationCategories != null && annotationCategories.Count > 0 || analyticalCategories != null && analyticalCategories.Count > 0)
                {
                    // Each non-empty group becomes one DataTable with the object, check box and
                    // name columns, its rows unchecked and sorted by name, added under its
                    // localized tab title. An empty group gets no tab.
                    DataTable dictModel = null;
                    DataTable dictAnnotation = null;
                    DataTable dictAnalytical = null;
                    var groupedTabels = new Dictionary<string, DataTable>();

                    if (modelCategories != null && modelCategories.Count > 0)
                    {
                        dictModel = new DataTable();
                        dictModel.Columns.Add(CategoryElement_FieldName, typeof(Category));
                        dictModel.Columns.Add(Selection_FieldName, typeof(bool));
                        dictModel.Columns.Add(Category_FieldName);

                        foreach (var item in modelCategories)
                        {
                            dictModel.Rows.Add(item.Value, false, item.Key);
                        }

                        dictModel.DefaultView.Sort = Category_FieldName;

                        // The tab title is the dictionary key; SetFormData later finds the table
                        // again by reference to replace it.
                        groupedTabels.Add(Localization.GetString("tabPageModelCategories"), dictModel);
                    }

                    if (annotationCategories != null && annotationCategories.Count > 0)
                    {
                        dictAnnotation = new DataTable();
                        dictAnnotation.Columns.Add(CategoryElement_FieldName, typeof(Category));
                        dictAnnotation.Columns.Add(Selection_FieldName, typeof(bool));
                        dictAnnotation.Columns.Add(Category_FieldName);

                        foreach (var item in annotationCategories)
                        {
                            dictAnnotation.Rows.Add(item.Value, false, item.Key);
                        }

                        dictAnnotation.DefaultView.Sort = Category_FieldName;

                        groupedTabels.Add(Localization.GetString("tabPageAnnotationCategories"), dictAnnotation);
                    }

                    if (analyticalCategories != null && analyticalCategories.Count > 0)
                    {
                        dictAnalytical = new DataTable();
                        dictAnalytical.Columns.Add(CategoryElement_FieldName, typeof(Category));
                        dictAnalytical.Columns.Add(Selection_FieldName, typeof(bool));
                        dictAnalytical.Columns.Add(Category_FieldName);

                        foreach (var item in analyticalCategories)
                        {
                            dictAnalytical.Rows.Add(item.Value, false, item.Key);
                        }

                        dictAnalytical.DefaultView.Sort = Category_FieldName;

                        groupedTabels.Add(Localization.GetString("tabPageAnalyticalModelCategories"), dictAnalytical);
                    }

                    string capt = Localization.GetString("globalCaptionSelectCategories");
                    if (caption != null)
                    {
                        capt = caption;
                    }

                    var catCaption = Localization.GetString("globalCaptionCategory");

                    //check if we have to stop the progress
                    bool isInProrgess = Progress.IsShown;
                    Progress.Hide();

                    var form = new FormShowData(groupedTabels, capt, DataGridViewSelectionMode.FullRowSelect, new bool[] { false, true, true }, new int[] { 10, 50, 300 }, new string[] { CategoryElement_FieldName, " ", catCaption });
                    form.dataGrid.MultiSelect = multiSelect;

                    // When preselected categories exist, SetFormData runs after the form is shown
                    // to check them and move them to the top.
                    if (preselectedCategories != null)
                    {
                        form.ShowDataAfterShown += new EventHandler(SetFormData);
                    }

                    // Multi-row check-box toggling: MouseUp snapshots the highlighted rows, and
                    // the dirty-state handler applies one click to all of them.
                    form.dataGrid.CurrentCellDirtyStateChanged += new EventHandler(dataGrid_CurrentCellDirtyStateChanged);
                    form.dataGrid.MouseUp += new MouseEventHandler(dataGrid_MouseUp);

                    form.Width = 400;
                    if (!multiSelect)
                    {
                        if (caption == null)
                        {
                            form.Text = Localization.GetString("SelectCategoryForm");
                        }
                        form._msg.Visible = false;

                        form.dataGrid.SelectionChanged += new EventHandler(dataGrid_SelectionChanged);
                    }

                    SetFormFields(ref form);

                    #region REMOVE OLD EVENT FROM GRID

                    // Detaches the form's own key handler so that only dataGrid_KeyPress below
                    // reacts to keys. Removing with a new delegate works because delegates compare
                    // equal by target and method.
                    try
                    {
                        form.dataGrid.KeyPress -= new KeyPressEventHandler(form.dataGrid_KeyPress);
                    }
                    catch
                    {
                    }

                    #endregion // REMOVE OLD EVENT FROM GRID

                    try
                    {
                        form.dataGrid.KeyPress += new KeyPressEventHandler(dataGrid_KeyPress);
                    }
                    catch
                    {
                    }


                    // With a configuration controller, a fresh combo is created for this dialog,
                    // put in column 1, row 0 of the form's container, and the form is widened to
                    // make room for it.
                    if (FormMultiConfigurationController != null)
                    {
                        SavedConfiguration = new System.Windows.Forms.ComboBox();
                        this.SavedConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.SavedConfiguration.FormattingEnabled = true;
                        this.SavedConfiguration.Location = new System.Drawing.Point(0, 0);
                        this.SavedConfiguration.Name = "comboBoxSavedConfiguration";
                        this.SavedConfiguration.Size = new System.Drawing.Size(300, 23);
                        this.SavedConfiguration.TabIndex = 0;
                        this.SavedConfiguration.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                        this.SavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;

                        form.tableLayoutPanelContainer.Controls.Add(this.SavedConfiguration, 1, 0);
                        form.Width = 475;

                        // With a preselection, SetFormData and SelectRow refresh the combo
                        // instead, so the forced refresh here covers only the case without one.
                        if (preselectedCategories == null)
                        {
                            ProceedFormMultiConfigurationController(form.dataGrid, true);
                        }
                    }

                    // A single preselected category is also highlighted and made current, matched
                    // by Id.
                    if (preselectedCategories != null && preselectedCategories.Count == 1)
                    {
                        SelectRow(form, preselectedCategories);
                    }

                    var result = form.ShowDialog();
                    //show again the progress if we needed to hide it
                    if (isInProrgess)
                    {
                        Progress.Show(false);
                    }

                    Category selectedCat = null;

                    if (result == DialogResult.OK)
                    {
                        if (multiSelect)
                        {
                            // Multi mode reads the check boxes from the underlying tables of all
                            // tabs, including any table SetFormData swapped in, so checks on tabs
                            // not on screen count too. A row whose value cannot be cast to bool is
                            // skipped.
                            foreach (var item in form._groupedTabels)
                            {
                                if (item.Value != null)
                                {
                                    foreach (DataRow row in item.Value.Rows)
                                    {
                                        try
                                        {
                                            if ((bool)row[Selection_FieldName])
                                            {
                                                selectedCategories.Add((Category)row[CategoryElement_FieldName]);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Single mode reads the grid rows and returns the first one with its
                            // box checked; an exception while casting ends the search with nothing
                            // added.
                            var selectedRows = Utilities.FormsUtilities.GetDataGridViewRows(form.dataGrid);
                            var checkedRows = selectedRows
                                .Select(item => new { item, b = (bool)item.Cells[Selection_FieldName].Value })
                                .Where(a => a.b)
                                .Select(a => a.item);
                            if (checkedRows != null)
                            {
                                try
                                {
                                    foreach (var item in checkedRows)
                                    {
                                        selectedCat = item.Cells[CategoryElement_FieldName].Value as Category;
                                        selectedCategories.Add(selectedCat);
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
            }

            // Reached after multi mode, after a cancelled dialog, or when no category was offered.
            if (selectedCategories != null && selectedCategories.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Highlights the row whose Category Id equals the single preselected category, makes its
        /// name cell current and forces a configuration refresh for it; errors are ignored.
        /// </summary>
        private void SelectRow(FormShowData selectCategoryForm, List<Category> preselectedCategories)
        {
            try
            {
                if (selectCategoryForm != null && preselectedCategories != null && preselectedCategories.Count == 1)
                {
                    foreach (DataGridViewRow row in selectCategoryForm.dataGrid.Rows)
                    {
                        var cat = row.Cells[CategoryElement_FieldName].Value as Category;
                        if (cat != null)
                        {
                            if (cat.Id == preselectedCategories[0].Id)
                            {
                                row.Selected = true;

                                selectCategoryForm.dataGrid.CurrentCell = row.Cells[Category_FieldName];
                                ProceedFormMultiConfigurationController(selectCategoryForm.dataGrid, true);
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Single-table prompt with check boxes. It offers ChooseCategory's result for _document,
        /// using excludedCategoryIds and CheckElementCategory, narrowed to categoryIds. Multi mode
        /// returns all checked categories without repeated Ids; single mode returns the first
        /// checked one. The result is in selectedCategories, and the method returns true when that
        /// list is non-empty.
        /// </summary>
        public bool PromptSelectCategory()
        {
            selectedCategories = new List<Category>();
            var found = ChooseCategory(_document, excludedCategoryIds, CheckElementCategory);
            if (found != null && categoryIds != null && categoryIds.Count > 0)
            {
                string missingCategories = "";
                // The filter shows its own message and returns an empty dictionary when none of
                // categoryIds is present, which skips the dialog.
                found = CheckAndFilterCategoriesWithGivenCategoryList(found, ref missingCategories);
            }

            if (found != null && found.Count > 0)
            {
                // Same three-column layout as the tabbed prompt, in a single table.
                var dict = new DataTable();
                dict.Columns.Add(CategoryElement_FieldName, typeof(Category));
                dict.Columns.Add(Selection_FieldName, typeof(bool));
                dict.Columns.Add(Category_FieldName);

                foreach (var item in found)
                {
                    dict.Rows.Add(item.Value, false, item.Key);
                }

                dict.DefaultView.Sort = Category_FieldName;

                System.GC.Collect();

                string capt = Localization.GetString("globalCaptionSelectCategories");
                if (caption != null)
                {
                    capt = caption;
                }

                var catCaption = Localization.GetString("globalCaptionCategory");

                //check if we have to stop the progress
                bool isInProrgess = Progress.IsShown;
                Progress.Hide();


                var form = new FormShowData(dict.DefaultView, capt, DataGridViewSelectionMode.FullRowSelect, new bool[] { false, true, true }, new int[] { 10, 50, 300 }, new string[] { CategoryElement_FieldName, " ", catCaption });
                form.dataGrid.MultiSelect = multiSelect;

                if (preselectedCategories != null)
                {
                    form.ShowDataAfterShown += new EventHandler(SetFormData);
                }

                // Handlers are wired the same way as in the tabbed prompt.
                form.dataGrid.CurrentCellDirtyStateChanged += new EventHandler(dataGrid_CurrentCellDirtyStateChanged);
                form.dataGrid.MouseUp += new MouseEventHandler(dataGrid_MouseUp);

                form.Width = 300;
                if (!multiSelect)
                {
                    if (caption == null)
                    {
                        form.Text = Localization.GetString("SelectCategoryForm");
                    }
                    form._msg.Visible = false;

                    form.dataGrid.SelectionChanged += new EventHandler(dataGrid_SelectionChanged);
                }

                SetFormFields(ref form);

                #region REMOVE OLD EVENT FROM GRID

                try
                {
                    form.dataGrid.KeyPress -= new KeyPressEventHandler(form.dataGrid_KeyPress);
                }
                catch
                {
                }

                #endregion // REMOVE OLD EVENT FROM GRID

                try
                {
                    form.dataGrid.KeyPress += new KeyPressEventHandler(dataGrid_KeyPress);
                }
                catch
                {
                }

                if (FormMultiConfigurationController != null)
                {
                    SavedConfiguration = new System.Windows.Forms.ComboBox();
                    this.SavedConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.SavedConfiguration.FormattingEnabled = true;
                    this.SavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    this.SavedConfiguration.Name = "comboBoxSavedConfiguration";
                    this.SavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    this.SavedConfiguration.TabIndex = 0;
                    this.SavedConfiguration.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                    this.SavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;

                    form.tableLayoutPanelContainer.Controls.Add(this.SavedConfiguration, 1, 0);
                    form.Width = 475;

                    if (preselectedCategories == null)
                    {
                        ProceedFormMultiConfigurationController(form.dataGrid, true);
                    }
                }

                var result = form.ShowDialog();
                //show again the progress if we needed to hide it
                if (isInProrgess)
                {
                    Progress.Show(false);
                }

                Category selectedCat = null;
                if (result == DialogResult.OK)
                {
                    // GetDataGridViewRows supplies the grid rows, and only rows with the Selection
                    // box checked are considered.
                    var selectedRows = Utilities.FormsUtilities.GetDataGridViewRows(form.dataGrid);
                    foreach (var item in selectedRows
                        .Select(item => new { item, b = (bool)item.Cells[Selection_FieldName].Value })
                        .Where(a => a.b)
                        .Select(a => a.item))
                    {
                        try
                        {
                            if (multiSelect)
                            {
                                selectedCat = item.Cells[CategoryElement_FieldName].Value as Category;
                                if (!(selectedCategories.Any(x => x.Id == selectedCat.Id)))
                                {
                                    selectedCategories.Add(selectedCat);
                                }
                            }
                            else
                            {
                                selectedCat = item.Cells[CategoryElement_FieldName].Value as Category;
                                selectedCategories.Add(selectedCat);
                                return true;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (selectedCategories.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Narrows categories to the entries whose id is in categoryIds. When some match, the
        /// incoming dictionary is cleared and a new one holding the matches is returned. When none
        /// match, missingCategories gets one line per requested id, found or not, the message is
        /// shown if showMessage is true, and the incoming dictionary is cleared and returned empty.
        /// Example: {Walls, Doors} with only the Walls id requested returns {Walls} and leaves the
        /// caller's original dictionary empty. Without categoryIds or with empty input, categories
        /// comes back untouched.
        /// </summary>
        private Dictionary<string, Category> CheckAndFilterCategoriesWithGivenCategoryList(Dictionary<string, Category> categories, ref string missingCategories, bool showMessage = true)
        {
            if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                var dictCategories = new Dictionary<string, Category>();
                foreach (var item in categories)
                {
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        dictCategories.Add(item.Key, item.Value);
                    }
                }

                if (dictCategories != null && dictCategories.Count > 0)
                {
                    categories.Clear();
                    categories = dictCategories;
                }
                else
                {
                    missingCategories = "";

                    foreach (int catId in categoryIds)
                    {
                        var builtCat = (BuiltInCategory)catId;
                        var label = Utilities.Utilities.GetLabelFor(_document, builtCat);
                        missingCategories += (" - " + label + "\n");
                    }

                    if (showMessage)
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), missingCategories), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    categories.Clear();
                }
            }

            return categories;
        }

        /// <summary>
        /// Narrows categories like the string overload but keeps a running tally: each matched id
        /// goes into _foundCategoriesIds and is removed from missingCategoriesIds. When nothing
        /// matches, each requested id not yet found is added to missingCategoriesIds, which is
        /// created if null, and the incoming dictionary is cleared and returned empty. No message
        /// is shown here; the caller decides from both sets.
        /// </summary>
        private Dictionary<string, Category> CheckAndFilterCategoriesWithGivenCategoryList(Dictionary<string, Category> categories, ref List<int> missingCategoriesIds)
        {
            if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                var dictCategories = new Dictionary<string, Category>();
                foreach (var item in categories)
                {
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        dictCategories.Add(item.Key, item.Value);

                        if (_foundCategoriesIds == null)
                        {
                            _foundCategoriesIds = new HashSet<int>();
                        }
                        if (!(_foundCategoriesIds.Contains(item.Value.Id.IntegerValue)))
                        {
                            _foundCategoriesIds.Add(item.Value.Id.IntegerValue);
                        }

                        if (missingCategoriesIds != null && missingCategoriesIds.Contains(item.Value.Id.IntegerValue))
                        {
                            missingCategoriesIds.Remove(item.Value.Id.IntegerValue);
                        }
                    }
                }

                if (dictCategories != null && dictCategories.Count > 0)
                {
                    categories.Clear();
                    categories = dictCategories;
                }
                else
                {
                    if (missingCategoriesIds == null)
                    {
                        missingCategoriesIds = new List<int>();
                    }

                    foreach (int catId in categoryIds)
                    {
                        // Ids found by an earlier group, or by an earlier call on this instance,
                        // are not reported as missing.
                        if (!(_foundCategoriesIds != null && _foundCategoriesIds.Contains(catId)))
                        {
                            if (!missingCategoriesIds.Contains(catId))
                            {
                                missingCategoriesIds.Add(catId);
                            }
                        }
                    }

                    categories.Clear();
                }
            }

            return categories;
        }

        #endregion // Private Methods
}
}
