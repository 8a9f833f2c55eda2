using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{
    /// <summary>
    /// The lower grid of the insert-by-rules form: the family types to insert, each with its
    /// hosting and the insertion rule chosen for it, and the buttons to add types.
    /// </summary>
    public class ElementBrowser4Symbols : ElementBrowserModify2
    {
        private FamilySymbolManagementControl _familySymbolManagementControl;

        private readonly FamilySymbolController _familySymbolController = new FamilySymbolController();

        /// <summary>
        /// The family types added to the grid, each with its chosen rule.
        /// </summary>
        public List<ElementInfoCS> SymbolElements = new List<ElementInfoCS>();

        /// <summary>
        /// Adds the type buttons beside the grid and starts empty parameter lists for the types'
        /// table.
        /// </summary>
        public void InitControls()
        {
            hiddenColumns = new HashSet<string>();
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();
            groupingParameters = new Dictionary<string, ParameterInfo>();

            _familySymbolManagementControl = new FamilySymbolManagementControl();
            _familySymbolManagementControl.Name = "familySymbolManagementControl";
            _familySymbolManagementControl.Dock = DockStyle.Left;
            Controls.Add(_familySymbolManagementControl);
        }

        /// <summary>
        /// Ties the types grid to the main browser of the form: its command data and documents,
        /// and the category of its elements, which the offered rules are chosen for.
        /// </summary>
        public void SetData(ElementBrowserModify2 elementBrowser)
        {
            commandData = elementBrowser.commandData;
            _allDocuments = elementBrowser._allDocuments;
            if (_allDocuments == null && commandData != null)
                _allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            _familySymbolController.RelatedCategory = null;
            if (elementBrowser._dataTable != null && elementBrowser._dataTable.Columns.Contains("ZALTEZAElementHid"))
            {
                foreach (DataRow row in elementBrowser._dataTable.Rows)
                {
                    ElementInfoCS elementInfo = row["ZALTEZAElementHid"] as ElementInfoCS;
                    if (elementInfo != null && elementInfo.Element != null && elementInfo.Element.Category != null)
                    {
                        _familySymbolController.RelatedCategory = elementInfo.Element.Category;
                        break;
                    }
                }
            }

            if (commandData != null)
                _familySymbolManagementControl.Init(commandData, this);
        }

        /// <summary>
        /// A row of this grid for the type in the given row, with its hosting and the first rule
        /// offered for it, which becomes its chosen rule; null when no rule suits the type.
        /// </summary>
        public DataRow SetRowData(DataRow row)
        {
            try
            {
                ElementInfoCS elementInfo = row["ZALTEZAElementHid"] as ElementInfoCS;
                FamilySymbol familySymbol = elementInfo != null ? elementInfo.Element as FamilySymbol : null;
                if (familySymbol == null)
                    return null;

                FamilyHostingBehavior hosting = ElementInfoCS.GetFamilyHostingBehavior(familySymbol);
                _familySymbolController.SetRulesConfiguration(ref elementInfo, hosting);
                List<RulesConfigurationItem> rules = elementInfo.AdditionalProperties.GetValue(FamilySymbolController.ConfigurationRulesList_ParameterName) as List<RulesConfigurationItem>;
                if (rules == null || rules.Count == 0)
                    return null;

                elementInfo.AddOrRefreshAdditionalProperty(FamilySymbolController.SelectedConfigurationRule_ParameterName, rules[0]);
                row[FamilySymbolController.HostType_ParameterName] = hosting.ToString();
                row[FamilySymbolController.InsertRule_ParameterName] = rules[0].Name;

                SymbolElements.Add(elementInfo);
                if (_dataTable == null)
                {
                    _dataTable = row.Table.Clone();
                    // The grid shows each type's rule and hosting, grouped as the types' controller sets by default.
                    _familySymbolController.Init("grouping_ie_SelectedParameters.xml", "ie_SelectedParameters.xml");
                    bidBrowser.Init(commandData, _dataTable, new List<string> { FamilySymbolController.InsertRule_ParameterName, FamilySymbolController.HostType_ParameterName }, _familySymbolController);
                }
                DataRow newRow = _dataTable.NewRow();
                foreach (DataColumn column in _dataTable.Columns)
                {
                    if (row.Table.Columns.Contains(column.ColumnName))
                        newRow[column.ColumnName] = row[column.ColumnName];
                }
                return newRow;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetRowData(DataRow row)  ", ex);
            }
            return null;
        }
    }
}
