using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandStructuralOpenings : IExternalCommand
    {
        /// <summary>
        /// Compares the doors and windows of the selected linked models with the openings recorded
        /// in the project and lists the new, changed and deleted ones in a window that stays open,
        /// where they are processed, agreed or undone.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return new ModlessInsertUpdate(commandData).InspectStructuralOpeningsChanges();
        }
    }
}
