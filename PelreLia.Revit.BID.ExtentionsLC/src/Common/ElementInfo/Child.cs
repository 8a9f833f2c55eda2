/*
 * Holds identifying data for a child element: its id, mark, type, family and category names.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfo
{
    public class Child
    {
        public int ChildID;
        public string ChildMark;
        public string ChildType;
        public string ChildFamily;
        public string ChildCategory;
    }
}
