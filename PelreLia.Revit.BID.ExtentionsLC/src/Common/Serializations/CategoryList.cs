/*
 * Wraps a public list of Revit built-in categories; the field starts null.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    public class CategoryList
    {
        public List<BuiltInCategory> Categories;
    }
}
