/*
 * Lets a Revit pick operation accept only doors, windows and Revit link instances, judged by the
 * element's category. AllowReference turns down every reference it is given.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class LinkedFileDoorWindowSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {

            // A null element or one with no category is rejected before the category is read. The
            // category id's integer value is compared with the three built-in category values.
            if (elem != null && elem.Category != null
                && ((elem.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors)
                || (elem.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows)
                || (elem.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_RvtLinks)))
            {
                return true;
            }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }

        public int BuiltinCategory { get; set; }
    }
}
