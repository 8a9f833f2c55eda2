/*
 * Implements IGroupingManager by passing the space and group ID straight to
 * RvtGroup.GetGroupElementsVG and returning its list; it holds no state.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    public class VirtualGridGroupingManager : IGroupingManager
    {
        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            return RvtGroup.GetGroupElementsVG(space, groupID);
        }
    }
}
