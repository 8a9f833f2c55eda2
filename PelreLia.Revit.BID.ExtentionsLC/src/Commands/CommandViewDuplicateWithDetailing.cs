using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandViewDuplicateWithDetailing : IExternalCommand
    {
        /// <summary>
        /// Duplicates the active view with its detailing, as many times as asked, through Revit's
        /// own command (run once this command has ended, so no transaction is held open).
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ViewUtilities.ViewDuplicateWithDetailing(commandData.Application);
            return Result.Succeeded;
        }
    }
}
