using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandVirtualGridInsert : IExternalCommand
    {
        /// <summary>
        /// Places a grid of elements in the picked room or space, aligned to one of its walls, and keeps
        /// it as a virtual group whose spacing and parameters can be edited later.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string caption = Ac.Mui.Localization.GetString("CommandVirtualGridInsert");
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            // The virtual grid commits its steps through the shared transaction, which starts
            // again after each commit.
            GlobalTransaction.Transaction = transaction;
            Result result = InsertMehods.InsertHiddenGroup(commandData, App.LibraryLocation, caption);
            GlobalTransaction.Transaction = null;
            if (result == Result.Succeeded)
                TransactionUtilities.Commit(transaction);
            else
                TransactionUtilities.RollBack(transaction);
            return result;
        }
    }
}
