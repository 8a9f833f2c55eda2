/*
 * Drives an element browser for inserting family symbols by category. It supplies the default
 * displayed parameters (insert rule and host type) and the default selected fields, and it
 * attaches matching configuration rules to element info. SetRulesConfiguration filters the rules
 * by RelatedCategory, so that field should be set before the method is called. The rules
 * configuration is loaded once and then reused across later calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory
{
    public class FamilySymbolController : ElementInfoControlerModify2, Common.Interfaces.IModifyElementsController2
    {
        /// <summary>
        /// This is the name GetCategorySelectedParameterXmlFile returns.
        /// </summary>
        private string _selectedParameters_FileName = "ie_SelectedParameters.xml";

        /// <summary>
        /// These names act as keys for parameters and additional properties on element info, and
        /// for configuration storage.
        /// </summary>
        public static string InsertRule_ParameterName = "res_InsertRule";
        public static string HostType_ParameterName = "res_HostType";
        public static string ConfigurationRulesList_ParameterName = "ConfigurationRulesList";
        public static string SelectedConfigurationRule_ParameterName= "SelectedConfigurationRule";
        public static string RulesConfigurationFileName= "_RulesConfiguration1.xml";


        public Category RelatedCategory;
        /// <summary>
        /// Starts null and is filled on the first SetRulesConfiguration call.
        /// </summary>
        private RulesConfiguration.RulesConfiguration _rulesConfiguration;

        private ContextMenuStrip _contextMenuStripGrid;

        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
           
        }

        /// <summary>
        /// Builds two String parameter entries, each with a caption code. Each one becomes a Field
        /// tagged with the given group's name. Fields are appended without checking for entries
        /// already in elementFilter.Fields.
        /// </summary>
        public override void SetDefaultSelectedParameters(PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            List<ParameterInfo> selectedParameters = new List<ParameterInfo>();
            selectedParameters.Add(new ParameterInfo(InsertRule_ParameterName, StorageType.String, "globalCaptionInsertRule"));
            selectedParameters.Add(new ParameterInfo(HostType_ParameterName, StorageType.String, "globalCaptionHostType"));

            foreach (ParameterInfo item in selectedParameters)
            {
                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Field selectedParameter = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Field();
                selectedParameter.Name = item.Name;
                selectedParameter.mlCode = item.mlCode;
                selectedParameter.GroupCollection = new List<string>();
                selectedParameter.GroupCollection.Add(groupingSelectedParameters.Name);
                elementFilter.Fields.Add(selectedParameter);
            }

            // Saves the same default list so it can be read back later under
            // selectedParametersFileName.
            ApplicationData.SerializeXml(selectedParameters, selectedParametersFileName);
        }

        /// <summary>
        /// Replaces whatever filterSelected referred to with a new selection: the Family, Type and
        /// host-type fields in the Common group.
        /// </summary>
        public override void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();

            filterSelected.Fields.Add("Family");
            filterSelected.Fields.Add("Type");
            filterSelected.Fields.Add(HostType_ParameterName);

            filterSelected.Groups.Add("Common");

            // Saves the new selection through the filter.
            filter.SerializeSelected(filterSelected);
        }

        /// <summary>
        /// Ignores all its arguments and leaves the ref strings unchanged, always returning the
        /// fixed file name.
        /// </summary>
        public override string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, Autodesk.Revit.UI.Selection.SelElementSet elements, ref string selectedCategoriesName, ref string message, ExternalCommandData commandData = null, HashSet<int> categoryIds = null)
        {
            return _selectedParameters_FileName;            
        }

        public void SetRulesConfiguration(ref PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS ei,Autodesk.Revit.DB.FamilyHostingBehavior familyHostingBehavior)
        {
            // The configuration is read only here, on the first call, and then cached. Changes
            // made to the stored configuration afterward are not seen by this controller.
            if (_rulesConfiguration == null)
            {
                _rulesConfiguration = RulesConfiguration.RulesConfiguration.Deserialize();
            }

            // Gives only the rules that match both the related category and the family's hosting
            // behavior.
            List<RulesConfigurationItem> rules = _rulesConfiguration.GetRules(RelatedCategory, familyHostingBehavior);

            // Stores the filtered rules on the element info under the ConfigurationRulesList key.
            ei.AddOrRefreshAdditionalProperty(ConfigurationRulesList_ParameterName, rules);
        }
    }
}
