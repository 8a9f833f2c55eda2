using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Forms.Moddles;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandElementTypeBrowserModeless : IExternalCommand
    {
        /// <summary>
        /// Browses the system (non-family) types of the active document in a window that stays open
        /// beside the model (shown on the next Idling event); a type dragged out of it is placed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new ModlessElementTypeBrowserManager(commandData).ShowModlesProjecBrowser();
            return Result.Succeeded;
        }
    }
}
