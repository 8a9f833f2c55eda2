using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    /// <summary>
    /// The insertion rules that can be chosen for family types, kept in the application data
    /// file named by FamilySymbolController.RulesConfigurationFileName. Without the file, the
    /// radiators-under-windows rule is offered.
    /// </summary>
    public class RulesConfiguration
    {
        public List<RulesConfigurationItem> Items = new List<RulesConfigurationItem>();

        /// <summary>
        /// The categories that rules and checks can relate to: Id (the built-in category) and
        /// Name.
        /// </summary>
        private static readonly BuiltInCategory[] _relatedCategories =
        {
            BuiltInCategory.OST_Windows, BuiltInCategory.OST_Doors, BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_Rooms, BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Ceilings
        };

        public static RulesConfiguration Deserialize()
        {
            RulesConfiguration rulesConfiguration = null;
            try
            {
                rulesConfiguration = ApplicationData.DeserializeXml(typeof(RulesConfiguration), FamilySymbolController.RulesConfigurationFileName, true) as RulesConfiguration;
            }
            catch
            {
            }

            if (rulesConfiguration == null || rulesConfiguration.Items == null || rulesConfiguration.Items.Count == 0)
                rulesConfiguration = GetDefault();
            return rulesConfiguration;
        }

        /// <summary>
        /// The rules for family types of the hosting behaviour inserted at elements of the
        /// category; rules made for any category (0) always qualify, and with no category every
        /// rule of the hosting behaviour does.
        /// </summary>
        public List<RulesConfigurationItem> GetRules(Category relatedCategory, FamilyHostingBehavior familyHostingBehavior)
        {
            return Items.Where(x => x.HostingBehavior == familyHostingBehavior
                                    && (relatedCategory == null || x.RelatedCategory == 0 || x.RelatedCategory == relatedCategory.Id.IntegerValue))
                .ToList();
        }

        public static DataTable GetRelatedCategories()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            foreach (BuiltInCategory category in _relatedCategories)
                table.Rows.Add((int)category, category.ToString().Replace("OST_", ""));
            return table;
        }

        private static RulesConfiguration GetDefault()
        {
            RulesConfiguration rulesConfiguration = new RulesConfiguration();
            foreach (FamilyHostingBehavior hosting in new[] { FamilyHostingBehavior.None, FamilyHostingBehavior.Wall })
            {
                RuleParameterSet ruleParameters = new RuleParameterSet();
                ruleParameters.RuleParameters = new List<RuleParameter>
                {
                    new RuleParameter { Name = "LayoutRuleValue", ValueString = "1" },
                    new RuleParameter { Name = "Elevation", ValueString = "0" }
                };
                rulesConfiguration.Items.Add(new RulesConfigurationItem
                {
                    Name = ElementInserRulesType.UnderWindowsPower.ToString(),
                    Rule = ElementInserRulesType.UnderWindowsPower,
                    RuleParameters = ruleParameters,
                    RelatedCategory = (int)BuiltInCategory.OST_Windows,
                    HostingBehavior = hosting
                });
            }
            return rulesConfiguration;
        }
    }
}
