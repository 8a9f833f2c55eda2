using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter
{
    /// <summary>
    /// A field elements are listed and filtered by (a property name of ElementFilterInfo, e.g.
    /// "Category").
    /// </summary>
    public class zaltezaChoosedCategoryGroupingField
    {
        public string FieldName;

        public zaltezaChoosedCategoryGroupingField()
        {
        }

        public zaltezaChoosedCategoryGroupingField(string fieldName)
        {
            FieldName = fieldName;
        }
    }

    /// <summary>
    /// Saved state of the element filter: the fields shown and the filters chosen.
    /// </summary>
    public class zaltezaChoosedCategories
    {
        public List<zaltezaChoosedCategoryGroupingField> FilteringFields = new List<zaltezaChoosedCategoryGroupingField>();
        public List<ElementFilterInfo> dataFilters = new List<ElementFilterInfo>();

        /// <summary>
        /// A new state listing elements by category, family, type and level, with no filter.
        /// </summary>
        public static zaltezaChoosedCategories DefaultValue
        {
            get
            {
                var value = new zaltezaChoosedCategories();
                foreach (string name in new[] { GlobalConstants.Global_Category, GlobalConstants.Global_Family, GlobalConstants.Global_Type, GlobalConstants.Global_Level })
                    value.FilteringFields.Add(new zaltezaChoosedCategoryGroupingField(name));
                return value;
            }
        }
    }
}
