using System;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration
{
    /// <summary>
    /// One insertion rule offered for family types: the rule to apply with its parameters, the
    /// category of the elements it inserts at (0 for any) and the hosting of the families it
    /// suits.
    /// </summary>
    public class RulesConfigurationItem
    {
        public Guid Id = Guid.NewGuid();

        public string Name;

        public ElementInserRulesType Rule;

        public RuleParameterSet RuleParameters;

        public int RelatedCategory;

        public FamilyHostingBehavior HostingBehavior;

        public override string ToString()
        {
            return Name;
        }
    }
}
