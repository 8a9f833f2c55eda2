using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandBalanceSystem : IExternalCommand
    {
        /// <summary>
        /// Balances a heating or cooling network: from a picked element of the supply and one of
        /// the return, builds both trees and writes the valve pressure drops (PressureDropB) that
        /// balance the circuits.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDocument = commandData.Application.ActiveUIDocument;
            Element supply = SelectionUtils.PromptUserToSelectInModel(uiDocument, ObjectType.Element, Ac.Mui.Localization.GetString("messageSelectSupplyElement"));
            if (supply == null)
                return Result.Cancelled;
            Element ret = SelectionUtils.PromptUserToSelectInModel(uiDocument, ObjectType.Element, Ac.Mui.Localization.GetString("messageSelectReturnElement"));
            if (ret == null)
                return Result.Cancelled;

            Transaction transaction = TransactionUtilities.Start(uiDocument.Document, Ac.Mui.Localization.GetString("CommandBalanceSystem"));
            SystemManager systemManager = new SystemManager(commandData);
            systemManager.BuildBalancingTrees(supply, ret);
            systemManager.BalanceSystem();
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
