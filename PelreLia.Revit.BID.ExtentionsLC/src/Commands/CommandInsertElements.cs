using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandInsertElements : IExternalCommand
    {
        /// <summary>
        /// Inserts elements by rules: the hosts of the selected categories (rooms, windows...) above,
        /// the family types with their insertion rule below (radiators under windows, sized from
        /// the room's heat demand). What is inserted stays when the dialog ends with OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            InsertElements.ByCategory.InsertElements form = new InsertElements.ByCategory.InsertElements();
            ConfigAppDomain.SetActiveFunction(form.Text);
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, form.Text);
            // The insertion commits its steps through the shared transaction, which starts again
            // after each commit.
            GlobalTransaction.Transaction = transaction;
            DialogResult dialogResult = form.ShowDialog(commandData);
            GlobalTransaction.Transaction = null;
            if (dialogResult == DialogResult.OK)
            {
                TransactionUtilities.Commit(transaction);
                return Result.Succeeded;
            }
            TransactionUtilities.RollBack(transaction);
            return Result.Cancelled;
        }
    }
}
