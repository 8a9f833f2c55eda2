using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.IFC;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandIfcToDucts : IExternalCommand
    {
        /// <summary>
        /// Replaces the selected (or picked) IFC-imported duct instances with native ducts of the same
        /// size and path, deleting the sources if the user says so. Each duct runs in its own
        /// transaction.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return new IfcInsertElements(commandData).InsertMepCurves(BuiltInCategory.OST_DuctCurves, Ac.Mui.Localization.GetString("CommandIfcToDucts"));
        }
    }
}
