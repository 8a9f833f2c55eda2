using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    /// <summary>
    /// Lets the user pick the IFC elements of the given categories that are to be replaced.
    /// </summary>
    public class IfcFilter : SelectionFilter.ElementCategoryFilter
    {
        public IfcFilter(BuiltInCategory[] allowedCategories, bool chekForInstance = false)
            : base(allowedCategories, chekForInstance)
        {
        }
    }
}
