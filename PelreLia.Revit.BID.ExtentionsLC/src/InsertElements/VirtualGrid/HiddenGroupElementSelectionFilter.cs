using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Accepts only family instances that are members of a virtual grid (hidden group), of any
    /// category.
    /// </summary>
    public class HiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            if (instance == null)
                return false;

            try
            {
                return RvtGroup.GetGroupID(instance) != "--INVALID--";
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Picking by reference is always refused; only whole elements can be selected.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
