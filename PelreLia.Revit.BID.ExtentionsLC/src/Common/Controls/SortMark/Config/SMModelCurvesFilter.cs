/*
 * Selection filter that accepts model curves in the allowed categories, rejecting any curve the
 * sort-mark config already holds a pick-sort-curves data item for.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    public partial class SMModelCurvesFilter : SelectionFilter.ElementCategoryFilter
    {
        /// <summary>
        /// When null, curves are not checked against the config and only the category test applies.
        /// </summary>
        private SMConfig _smConfig; 
        public override bool AllowElement(Element element)
        {
            if (element != null)
            {
                // Unlike the base category filter, anything that is not a ModelCurve is rejected
                // before the category scan.
                if (!(element is Autodesk.Revit.DB.ModelCurve))
                    return false;
                if (element is ElementType)
                    return false;
                if (element.Category != null)
                {
                    foreach (BuiltInCategory category in _allowedCategories)
                    {
                        if ((int)category == element.Category.Id.IntegerValue)
                        {
                            if (!_checkIfElementIsInstance)
                            {
                                // An exception from the config lookup is swallowed and the curve
                                // is then accepted.
                                try
                                {
                                    if (_smConfig != null)
                                    {
                                        var sortCurvesDataItem = _smConfig.GetPickSortCurvesDataItem(element);
                                        if (sortCurvesDataItem != null)
                                            return false;
                                    }
                                }
                                catch { }

                                return true;
                            }
                            else if (_checkIfElementIsInstance && element is FamilyInstance)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

    }
}
