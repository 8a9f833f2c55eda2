using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandVirtualGridSprinklers : IExternalCommand
    {
        /// <summary>
        /// Fills the points of the selected (or picked) virtual grid with sprinklers of a chosen type,
        /// groups them and records the grid and the group.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            string caption = Ac.Mui.Localization.GetString("CommandVirtualGridSprinklers");
            Transaction transaction = TransactionUtilities.Start(document, caption);
            GlobalTransaction.Transaction = transaction;
            new VGFamilyInstanceInsertionManager(commandData).InsertToVirtualGridSprinkler(document, true, caption);
            GlobalTransaction.Transaction = null;
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
