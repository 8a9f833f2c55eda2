/*
 * Opens a transaction on the active document, applies the visibility change through ViewUtilities,
 * commits it and reports success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandViewCategoriesVisibility : IExternalCommand
    {
        /// <summary>
        /// Makes the Views and Sheets categories, with all their subcategories, visible in the
        /// active view.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Transaction mode is manual, so Revit opens no transaction for this command, and the
            // model edit on the next line needs this one to be open.
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, Ac.Mui.Localization.GetString("CommandViewCategoriesVisibility"));
            ViewUtilities.SetFullVisibilityForCategory(commandData);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
