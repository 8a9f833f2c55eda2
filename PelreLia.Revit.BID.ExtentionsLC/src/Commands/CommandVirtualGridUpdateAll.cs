using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandVirtualGridUpdateAll : IExternalCommand
    {
        /// <summary>
        /// Brings every virtual group of the project up to date with its room or space.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string caption = Ac.Mui.Localization.GetString("CommandVirtualGridUpdateAll");
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            // The virtual grid commits its steps through the shared transaction, which starts
            // again after each commit.
            GlobalTransaction.Transaction = transaction;
            Result result = InsertMehods.UpdateAllVirtualGroups(commandData, Ac.Mui.Localization.GetString("globalCaptionProceedingData"));
            GlobalTransaction.Transaction = null;
            if (result == Result.Succeeded)
                TransactionUtilities.Commit(transaction);
            else
                TransactionUtilities.RollBack(transaction);
            return result;
        }
    }
}
