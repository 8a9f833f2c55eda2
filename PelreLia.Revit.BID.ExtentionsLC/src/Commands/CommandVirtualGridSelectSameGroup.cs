using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandVirtualGridSelectSameGroup : IExternalCommand
    {
        /// <summary>
        /// Selects the elements of the same virtual group and category as the selected (or picked)
        /// element, within its room or space.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return InsertMehods.SelectHddenGroupElementsInSpatialElementsSameGroup(commandData);
        }
    }
}
