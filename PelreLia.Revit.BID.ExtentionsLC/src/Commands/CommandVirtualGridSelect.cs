using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandVirtualGridSelect : IExternalCommand
    {
        /// <summary>
        /// Selects the elements of the categories of the selected (or picked) elements, within their
        /// rooms or spaces.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return InsertMehods.SelectHddenGroupElementsInSpatialElements(commandData);
        }
    }
}
