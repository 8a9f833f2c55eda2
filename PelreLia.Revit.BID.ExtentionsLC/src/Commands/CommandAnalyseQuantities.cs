using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandAnalyseQuantities : IExternalCommand
    {
        /// <summary>
        /// Shows the quantities of the selected categories, from all documents, grouped with totals
        /// per parameter. The analysis holds its own transaction, kept only when its dialog ends
        /// with OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new AnalyseQuantities1().Proceed(commandData);
            return Result.Succeeded;
        }
    }
}
