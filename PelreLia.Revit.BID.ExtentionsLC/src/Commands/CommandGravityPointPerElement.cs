using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.GravityPoint;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandGravityPointPerElement : IExternalCommand
    {
        /// <summary>
        /// Places a gravity-centre marker at the centre of gravity of each selected (or picked) element,
        /// each part weighted by its material density. The marker family comes from the
        /// library of the project's unit system; the markers stay only when the user confirms them.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            string caption = Ac.Mui.Localization.GetString("menuItemInsertGravityPoint");
            GravityPointManager manager = new GravityPointManager(commandData, caption, false, Utilities.Utilities.GetLibraryLocation(document, App.LibraryLocation));

            Transaction transaction = TransactionUtilities.Start(document, caption);
            // Without the marker family (its loader has told the user why) or without elements
            // there is nothing to place.
            if (!manager.CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint() || !manager.RetrieveOrPromptToGetSelectedElements())
            {
                TransactionUtilities.RollBack(transaction);
                return Result.Cancelled;
            }
            Result result = manager.InsertGravityPointsByMass();
            if (result == Result.Succeeded)
                TransactionUtilities.Commit(transaction);
            else
                TransactionUtilities.RollBack(transaction);
            return result;
        }
    }
}
