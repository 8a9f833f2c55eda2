using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandSystemBrowser : IExternalCommand
    {
        /// <summary>
        /// Walks the piping or duct system from the selected (or picked) element and shows the tree
        /// beside a grid of its elements' parameters, with the pressure drop along each line.
        /// Values edited in the grid stay when the dialog ends with OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Element start = null;
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                start = element;
                break;
            }
            if (start == null)
                start = SelectionUtils.PromptUserToSelectInModel(commandData.Application.ActiveUIDocument, ObjectType.Element, Ac.Mui.Localization.GetString("globalCaptionSelectElement"));
            if (start == null)
                return Result.Cancelled;

            string caption = Ac.Mui.Localization.GetString("CommandSystemBrowser");
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            SystemTreeElement tree = new SystemManager(commandData).BuildLineTree(start, TreeWalkDirection.Direction.Bidirectional, false);
            SystemElementsForm form = new SystemElementsForm(commandData, false, caption);
            form.Init(tree);
            if (form.ShowDialog() == DialogResult.OK)
            {
                TransactionUtilities.Commit(transaction);
                return Result.Succeeded;
            }
            TransactionUtilities.RollBack(transaction);
            return Result.Cancelled;
        }
    }
}
