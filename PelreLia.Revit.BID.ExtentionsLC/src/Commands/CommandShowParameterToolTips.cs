using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandShowParameterToolTips : IExternalCommand
    {
        /// <summary>
        /// Shows the project's table of parameter tool-tips (kept in the Project Information, which
        /// gets its storage the first time).
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, Ac.Mui.Localization.GetString("CommandShowParameterToolTips"));
            ParameterDataManager.ShowToolTips(commandData);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
