using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.Areas;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandRoomFloorElevations : IExternalCommand
    {
        /// <summary>
        /// Writes the top and rough floor elevations of each selected room (or of every room) from the
        /// layers of its floors, into the parameters the saved settings name.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string caption = Ac.Mui.Localization.GetString("CommandRoomFloorElevations");
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            Result result = new AreasCalculator(commandData, caption).CommandUpdateFloorElevations();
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
