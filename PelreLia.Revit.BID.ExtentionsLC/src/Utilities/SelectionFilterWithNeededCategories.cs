/*
 * Lets interactive picks accept only elements whose category id is listed in neededCatIds.
 * References and points are always refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class SelectionFilterWithNeededCategories : ISelectionFilter
    {
        /// <summary>
        /// Must be set before picking, because AllowElement calls Contains on it.
        /// </summary>
        public List<int> neededCatIds;

        public bool AllowElement(Element element)
        {
            if (null != element && null != element.Category && neededCatIds.Contains(element.Category.Id.IntegerValue))
            {
                return true;
            }

            return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
