using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.Areas;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandRoomOpeningAreasConfiguration : IExternalCommand
    {
        /// <summary>
        /// Sets what the room opening areas and floor elevations read and write (target
        /// parameters, materials, excluded rooms); saved only on OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return new AreasCalculator(commandData, Ac.Mui.Localization.GetString("CommandRoomOpeningAreasConfiguration")).Configuration();
        }
    }
}
