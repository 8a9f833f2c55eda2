/*
 * Holds category filters and insertion rule types, with each list created on its first add.
 * FamilySymbolsDataItem.AllowFamilySymbol rejects a symbol only when a part type is set, the
 * symbol's category matches Category, and its part type differs. Every other case, including a
 * thrown exception, allows it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    public class FamilySymbolsData
    {
        /// <summary>
        /// Both lists stay null until the first AddItem or AddRuleType call, so readers must handle
        /// null.
        /// </summary>
        public List<FamilySymbolsDataItem> Items;
        public List<ElementInserRulesType> RuleTypes;

        public void AddRuleType(ElementInserRulesType ruleType)
        {
            try
            {
                if (RuleTypes == null) RuleTypes = new List<ElementInserRulesType>();
                RuleTypes.Add(ruleType);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public void AddItem(BuiltInCategory category)
        {
            try
            {
                if (Items == null) Items = new List<FamilySymbolsDataItem>();
                Items.Add(new FamilySymbolsDataItem() { Category = category });
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" AddItem()  ", ex);
            }
        }
    }
    public class FamilySymbolsDataItem
    {
        public BuiltInCategory Category;
        /// <summary>
        /// Starts with no value, which turns the part-type filter off.
        /// </summary>
        public PartType? PartType = new PartType?();

        public bool AllowFamilySymbol(FamilySymbol fs)
        {
            try
            {
                // Revit built-in category ids equal their enum values, so the integer id is
                // compared directly with the cast category.
                if (PartType != null && fs != null && fs.Category!=null && fs.Category.Id.IntegerValue == (int)Category)
                    if (ElementInfoCS.GetPartType(fs) != PartType)
                        return false;
            }
            catch { }
            // Also reached when the symbol is null, belongs to another category, or GetPartType
            // throws.
            return true;
        }
    }
}
