using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Grouping
{
    public partial class DefaultGroupingManager : IGroupingManager
    {
    }
}
