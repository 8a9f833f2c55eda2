using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandVirtualGridEdit : IExternalCommand
    {
        /// <summary>
        /// Edits the parameters of the virtual group of the selected (or picked) element; the group is
        /// brought up to date with its room or space first.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string caption = Ac.Mui.Localization.GetString("CommandVirtualGridEdit");
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            // The virtual grid commits its steps through the shared transaction, which starts
            // again after each commit.
            GlobalTransaction.Transaction = transaction;
            Result result = InsertMehods.ManageHiddenGroup(commandData, caption);
            GlobalTransaction.Transaction = null;
            if (result == Result.Succeeded)
                TransactionUtilities.Commit(transaction);
            else
                TransactionUtilities.RollBack(transaction);
            return result;
        }
    }
}
