/*
 * Provides a filter panel where the user picks a search field, a match condition and a text, then
 * runs an element-type search and hands the found ids to a delegate supplied by the host. Before
 * any search the host must fill both combo boxes through the two InitializeDefault methods, pass
 * command data, document and family ids, and register the callback. In assembly mode it must also
 * pass a category id. The Filter button builds a request from the controls, while
 * SearchBySearchRequest takes a ready-made one and copies it back into the controls. Both choose
 * the ids to search: the stored family ids, or the families from GetAssembliesForReplace when
 * FilterAssemblys is true. A null search result is replaced by an empty set before the callback
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;



namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    public partial class MElementTypeSearchControl1 : UserControl
    {
        /// <summary>
        /// Backing sets for the two combo boxes; being sets, two localized strings that come out
        /// equal collapse into one entry.
        /// </summary>
        private HashSet<String> _searchTypes;
        private HashSet<String> _searchCondition;
        /// <summary>
        /// Ids the searches run over outside assembly mode; it is passed on unchanged when the
        /// Filter button is clicked with blank search text.
        /// </summary>
        private HashSet<ElementId> _familyIdHash;

        /// <summary>
        /// Invoked with DynamicInvoke and three arguments in order: a HashSet&lt;ElementId&gt;, the
        /// MSearchRequestManager and a Boolean, so the registered delegate must accept exactly that
        /// signature.
        /// </summary>
        private Delegate _returnCallback;
        /// <summary>
        /// When true, both search paths ignore the stored family ids and search the families found
        /// by GetAssembliesForReplace for the assembly category id.
        /// </summary>
        private Boolean _filterAssemblys = false;
        private ElementId _assemblyCategoryId;

        private ExternalCommandData _commandData;
        private Document _document;

        /// <summary>
        /// Setting SearchTypes or SearchCondition replaces only the field; the combo box keeps the
        /// list bound by the matching InitializeDefault method.
        /// </summary>
        public Boolean FilterAssemblys { get { return _filterAssemblys; } set { _filterAssemblys = value; } }
        public HashSet<String> SearchCondition { get { return _searchCondition; } set { _searchCondition = value; } }
        public HashSet<String> SearchTypes { get { return _searchTypes; } set { _searchTypes = value; } }

        public MElementTypeSearchControl1()
        {
            InitializeComponent();
            if (!this.DesignMode) Ac.Mui.Localization.SetControlsText(this);
        }
        public void InitializeDefaultSearchTypes()
        {
            _searchTypes = new HashSet<string>();
            _searchTypes.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyName"));
            _searchTypes.Add(Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"));
            // The combo box is bound to a list copy, so later changes to the set do not show in
            // the drop-down.
            comboBoxSearchType.DataSource = _searchTypes.ToList();
            comboBoxSearchType.SelectedItem = Ac.Mui.Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
        }

        public void SetCommandData(ExternalCommandData cd) { _commandData = cd; }
        public void SetDocument(Document doc) { _document = doc;}

        /// <summary>
        /// Used to set what families get popedup in the search control.
        /// </summary>
        /// <param name="fh">List of family ids</param>
        public void SetFamilyIdHash(HashSet<ElementId> fh) { _familyIdHash = fh;}

        public void SetAssemblyCategoryId(ElementId categoryId) { _assemblyCategoryId = categoryId; }

        public void InitializeDefaultSearchCondition()
        {
            _searchCondition = new HashSet<string>() { 
                Ac.Mui.Localization.GetString("comboBoxItemSearchEquals"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEqual"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchContains"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotContain"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchBeginsWith"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchEndsWith"),
                Ac.Mui.Localization.GetString("comboBoxItemSearchDoesNotEndWith") };
            comboBoxFilterTerm.DataSource = _searchCondition.ToList();
            comboBoxFilterTerm.SelectedItem = Ac.Mui.Localization.GetString("comboBoxItemSearchContains");
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            MSearchRequestManager searchRequest = new MSearchRequestManager();
            // SelectedItem is null until a DataSource has been bound, so calling ToString here
            // needs both InitializeDefault methods to have run first.
            searchRequest.SearchType = comboBoxSearchType.SelectedItem.ToString();
            searchRequest.SearchCondition = comboBoxFilterTerm.SelectedItem.ToString();
            searchRequest.SearchText = textBoxSearch.Text;
            if (!FilterAssemblys)
            {
                // Text consisting only of spaces counts as blank, so it returns the unfiltered
                // family ids instead of running a search.
                if (!String.IsNullOrWhiteSpace(searchRequest.SearchText))
                {
                    // Outside assembly mode this path uses MElementTypeSearchManager, while
                    // SearchBySearchRequest uses MSearchManager for the same case.
                    MElementTypeSearchManager searchManager = new MElementTypeSearchManager(_familyIdHash, searchRequest, _commandData, _document);
                    HashSet<ElementId> foundItems = searchManager.Search();
                    if (foundItems != null)
                        _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                    else
                    {
                        foundItems = new HashSet<ElementId>();
                        _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                    }
                }
                else // User just clicked Filter therfore Just supply the required families.
                {
                    _returnCallback.DynamicInvoke(_familyIdHash, searchRequest, true);
                }
            }
            else
            {
                // Get only assemblies for AssemblyTab replacement process.
                HashSet<ElementId> assemblyFamilies = GetAssembliesForReplace(_assemblyCategoryId);
                MSearchManager searchManager = new MSearchManager(assemblyFamilies, searchRequest, _commandData, _document);
                HashSet<ElementId> foundItems = searchManager.Search();
                if (foundItems != null)
                    _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                else
                {
                    foundItems = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                }
            }
        }

        /// <summary>
        /// showMessage reaches the callback only when the non-assembly search returns null; every
        /// other call passes true.
        /// </summary>
        public void SearchBySearchRequest(MSearchRequestManager searchRequest, Boolean showMessage = true)
        {
            if (!_filterAssemblys)
            {
                MSearchManager searchManager = new MSearchManager(_familyIdHash, searchRequest, _commandData, _document);
                HashSet<ElementId> foundItems = searchManager.Search();
                if (foundItems != null)
                    _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                else
                {
                    foundItems = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(foundItems, searchRequest, showMessage);
                }
                // Copies the request into the three controls after the callback, so the panel
                // shows the search that produced the current result.
                comboBoxSearchType.SelectedItem = searchRequest.SearchType;
                comboBoxFilterTerm.SelectedItem = searchRequest.SearchCondition;
                textBoxSearch.Text = searchRequest.SearchText;
            }
            else
            {
                HashSet<ElementId> assemblyFamilies = GetAssembliesForReplace(_assemblyCategoryId);
                MSearchManager searchManager = new MSearchManager(assemblyFamilies, searchRequest, _commandData, _document);
                HashSet<ElementId> foundItems = searchManager.Search();
                if (foundItems != null)
                    _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                else
                {
                    foundItems = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(foundItems, searchRequest, true);
                }
                comboBoxSearchType.SelectedItem = searchRequest.SearchType;
                comboBoxFilterTerm.SelectedItem = searchRequest.SearchCondition;
                textBoxSearch.Text = searchRequest.SearchText;
            }
        }

        public void SetSearchCallback(Delegate d)
        {
            _returnCallback = d;
        }

        /// <summary>
        /// Keeps only ids that resolve to a Family in the active UI document, skipping null ids and
        /// other element kinds, so the list can be shorter than the id set; with no id set it
        /// returns an empty list.
        /// </summary>
        public List<String> FormatFamilyNameList()
        {
            List<String> fnl = new List<string>();
            if (_familyIdHash != null)
            {
                Document doc = _commandData.Application.ActiveUIDocument.Document;
                foreach (ElementId id in _familyIdHash)
                {
                    if (id != null)
                    {
                        Element elem = ElementInfoCS.GetElement(doc, id);
                        if (elem != null && elem is Family)
                        {
                            Family fam = elem as Family;
                            fnl.Add(fam.Name);
                        }
                    }
                }
            }
            return fnl;
        }


        /// <summary>
        /// Returns the ids of families of the given category (windows when no category is given)
        /// that have an assembly kind of 0 and at least one type
        /// with a non-zero direction. It always reads the active UI document, so SetCommandData
        /// must be called first.
        /// </summary>
        private HashSet<ElementId> GetAssembliesForReplace(ElementId categoryId)
        {
            HashSet<ElementId> assemblies = new HashSet<ElementId>();

            FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);

            // Only element types are collected, so each family is reached once per type it owns
            // and may be tested several times; the HashSet keeps its id once.
            IList<Element> familyTypes1 = (categoryId != null
                    ? collector.OfCategoryId(categoryId)
                    : collector.OfCategory(BuiltInCategory.OST_Windows))
                .WhereElementIsElementType().ToElements();

            Dictionary<ElementId, Family> familyIdDict = new Dictionary<ElementId, Family>();

            foreach (Element element in familyTypes1)
            {
                if (element != null && element is Autodesk.Revit.DB.FamilySymbol)
                {
                    Autodesk.Revit.DB.FamilySymbol famSym = element as Autodesk.Revit.DB.FamilySymbol;
                    Family family = famSym.Family;

                    Parameter pAssemblyKindParam = family.get_Parameter(BuiltInParameter.ASSEMBLY_KIND_PARAM);
                    if (pAssemblyKindParam != null)
                    {
                        // Families without the assembly-kind parameter are skipped before this
                        // point, so only families carrying it with value 0 reach the direction
                        // test.
                        int pAssemblyKind = pAssemblyKindParam.AsInteger();

                        if (pAssemblyKind == 0) // Is Assembly.
                        {
                            Parameter pXVec = family.get_Parameter(BuiltInParameter.CASEWORK_DIRECTION_X);
                            Parameter pYVec = family.get_Parameter(BuiltInParameter.CASEWORK_DIRECTION_Y);

                            Parameter pFamSymXVec = famSym.get_Parameter(BuiltInParameter.CASEWORK_DIRECTION_X);
                            Parameter pFamSymYVec = famSym.get_Parameter(BuiltInParameter.CASEWORK_DIRECTION_Y);
                            // A missing direction parameter reads as 0.0 here, so it cannot
                            // satisfy the tolerance test on its own.
                            double famSymXVec = pFamSymXVec != null ? pFamSymXVec.AsDouble() : 0.0;
                            double famSymYVec = pFamSymYVec != null ? pFamSymYVec.AsDouble() : 0.0;

                            // A type passes if either direction component differs from zero by at
                            // least 0.0001; for example X = 0.00005 and Y = 0 fails, while X = 0
                            // and Y = -0.5 passes.
                            if (Math.Abs(famSymXVec) >= 0.0001 || Math.Abs(famSymYVec) >= 0.0001)
                            {
                                // Both parameters must exist as well: with Y = 0.5 but no X
                                // parameter, X reads as 0.0 and the tolerance test passes, yet the
                                // family is still not added.
                                if (pFamSymXVec != null && pFamSymYVec != null)
                                {
                                    assemblies.Add(family.Id);
                                }
                            }
                        }
                    }
                }
            }
            return assemblies;
        }
    }




}
