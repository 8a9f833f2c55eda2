using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Forms.Moddles;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandProjectFamilyBrowserModeless : IExternalCommand
    {
        /// <summary>
        /// Browses the families and types of the open projects in a window that stays open beside
        /// the model (shown on the next Idling event); a type dragged out of it is placed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new ModlessProjectBrowserManager(commandData).ShowModlesProjecBrowser();
            return Result.Succeeded;
        }
    }
}
