/*
 * Turns a set of categories into a list of ElementCategoryFilter objects, one per category, given
 * either as built-in category integers or as Category objects.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class ElementFilterUtilities
    {
        public static List<ElementFilter> GetCategoryFilter(this ICollection<int> categorysIdInt)
        {
            List<ElementFilter> elementFilters = new List<ElementFilter>();
            // Each integer is cast directly to BuiltInCategory, so it must be a built-in category
            // value.
            foreach (int itemCategoryId in categorysIdInt)
                elementFilters.Add(new ElementCategoryFilter((BuiltInCategory)itemCategoryId));
            return elementFilters;
        }
        public static List<ElementFilter> GetCategoryFilter(ICollection<Category> categorys)
        {
            List<ElementFilter> elementFilters = new List<ElementFilter>();
            // Null categories are skipped, so the list can be shorter than the input.
            foreach (Category itemCategory in categorys)
                if (itemCategory != null)
                    elementFilters.Add(new ElementCategoryFilter(itemCategory.Id));
            return elementFilters;
        }  
    }
}
