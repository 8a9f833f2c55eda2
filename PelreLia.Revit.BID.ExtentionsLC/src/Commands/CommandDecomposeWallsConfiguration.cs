using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.ExplodeWall;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandDecomposeWallsConfiguration : IExternalCommand
    {
        /// <summary>
        /// Sets which layer of an exploded wall receives the openings and inserts (the setting the
        /// browser's Explode Walls reads); the dialog saves it only on OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DecomposeWallsConfiguration.ShowConfigurationForm(commandData);
            return Result.Succeeded;
        }
    }
}
