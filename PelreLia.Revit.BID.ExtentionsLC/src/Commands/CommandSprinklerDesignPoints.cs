/*
 * Asks the user to pick one model element, then builds the supply-direction system tree from it
 * inside one transaction. It then runs the additional-data steps on one manager that holds that
 * tree: parameter creation, data collection and design points, in that order. The transaction is
 * committed with no rollback path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandSprinklerDesignPoints : IExternalCommand
    {
        /// <summary>
        /// For the sprinkler system of the picked pipe: creates its shared parameters, numbers the
        /// ranges, counts the sprinklers and fixture units per branch, and marks the design points.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDocument = commandData.Application.ActiveUIDocument;
            Element start = SelectionUtils.PromptUserToSelectInModel(uiDocument, ObjectType.Element, Ac.Mui.Localization.GetString("globalCaptionSelectElement"));
            // A null pick ends the command as Cancelled before any transaction is started, so
            // nothing has to be rolled back.
            if (start == null)
                return Result.Cancelled;

            Transaction transaction = TransactionUtilities.Start(uiDocument.Document, Ac.Mui.Localization.GetString("CommandSprinklerDesignPoints"));
            // Only the supply direction is walked. The picked element is the root of the tree that
            // every later step reads.
            SystemTreeElement tree = new SystemManager(commandData).BuildLineTree(start, TreeWalkDirection.Direction.Supply, false, true);
            AdditionalDataManager additionalDataManager = new AdditionalDataManager(tree, commandData);
            additionalDataManager.CreateSharedParameters();
            additionalDataManager.CollectAdditionalData();
            additionalDataManager.SetDesignPoints();
            // Once an element has been picked, the command returns Succeeded unless one of the
            // calls above throws.
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
