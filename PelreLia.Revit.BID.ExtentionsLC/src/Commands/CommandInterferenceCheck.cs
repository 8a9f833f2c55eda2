using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Controllers;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandInterferenceCheck : IExternalCommand
    {
        /// <summary>
        /// Checks the clearance of the selected (or picked) sprinklers, or of all sprinklers in
        /// picked spaces, against the pipe network, by the saved interference rules, and lists the
        /// clashes in a window that stays open and follows the model's changes.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            InterferenceCheckController interferenceController = new InterferenceCheckController();
            interferenceController.InitRuleParameterConfiguration();
            MEPSystemElementsInterferenceCheck interferenceCheck = new MEPSystemElementsInterferenceCheck(commandData);
            interferenceCheck.InterferenceController = interferenceController;
            return interferenceCheck.RunInterferenceCheck1();
        }
    }
}
