using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandFilterElements : IExternalCommand
    {
        /// <summary>
        /// Filters the elements of the active document by their fields; on OK the elements found
        /// replace the selection.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return ElementsFilter.ElementsFilter.FilterElements(commandData);
        }
    }
}
