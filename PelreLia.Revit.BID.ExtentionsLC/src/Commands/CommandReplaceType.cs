using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandReplaceType : IExternalCommand
    {
        /// <summary>
        /// Gives the selected family instances (or one picked instance) another type; windows,
        /// doors and skylights get their replace dialog, which can keep the old dimensions. The
        /// plain type change needs the transaction opened here; the window replacement opens its
        /// own per element and goes on inside this one where it cannot.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, Ac.Mui.Localization.GetString("menuItemReplaceElements"));
            Result result = BID.ReplaceType.ReplaceType.ReplaceTypeForSelection(commandData);
            if (result == Result.Succeeded)
                TransactionUtilities.Commit(transaction);
            else
                TransactionUtilities.RollBack(transaction);
            return result;
        }
    }
}
