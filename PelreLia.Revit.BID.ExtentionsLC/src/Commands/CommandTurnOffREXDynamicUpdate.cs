using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.REX;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandTurnOffREXDynamicUpdate : IExternalCommand
    {
        /// <summary>
        /// Turns off the dynamic update of the Revit Extensions (reinforcement) stored in the
        /// project, so they no longer rebuild their elements after each change.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            Transaction transaction = TransactionUtilities.Start(document, Ac.Mui.Localization.GetString("CommandTurnOffREXDynamicUpdate"));
            RevitExtensionsDynamicUpdate.TurnOffRevitExtensionsDynamicUpdate(document);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
