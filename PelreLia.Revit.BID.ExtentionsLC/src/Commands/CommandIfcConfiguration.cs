using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.IFC;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandIfcConfiguration : IExternalCommand
    {
        /// <summary>
        /// Sets the insulation thickness that the conversion of IFC pipes and ducts takes off their
        /// outer size, for the rest of the session.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return new IfcInsertElements(commandData).Configure(Ac.Mui.Localization.GetString("CommandIfcConfiguration"));
        }
    }
}
