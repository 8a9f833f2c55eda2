using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.Areas;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandRoomOpeningAreas : IExternalCommand
    {
        /// <summary>
        /// Writes into a parameter of each selected room (or of every room) the area of its doors and
        /// windows, by material or by width and height, as the saved settings say.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string caption = Ac.Mui.Localization.GetString("CommandRoomOpeningAreas");
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            Result result = new AreasCalculator(commandData, caption).CommandUpdateArea();
            // The calculator leaves its progress window up when it ends.
            Ac.Gui.Forms.Progress.Hide();
            if (result == Result.Succeeded)
                TransactionUtilities.Commit(transaction);
            else
                TransactionUtilities.RollBack(transaction);
            return result;
        }
    }
}
