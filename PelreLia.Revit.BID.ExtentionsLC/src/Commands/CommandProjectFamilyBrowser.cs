using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.BID.FamilyBrowser;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandProjectFamilyBrowser : IExternalCommand
    {
        /// <summary>
        /// Browses the project's families and types (of the selected categories, or all) and places
        /// the type dragged out of the browser. The browser commits the open transaction before each
        /// placement and starts it again after.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, Ac.Mui.Localization.GetString("formProjectFamilyBrowser"));
            ProjectFamilyBrowser.ShowProjectFamilyBrowser(commandData, transaction);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
