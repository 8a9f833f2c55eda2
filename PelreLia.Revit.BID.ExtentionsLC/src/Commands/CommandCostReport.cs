using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Export;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandCostReport : IExternalCommand
    {
        /// <summary>
        /// Prices the selected elements by their keynote (BID_Keynote) from the jobs of a chosen job
        /// folder, writes cost, duration and resource prices into their BID_ parameters, and makes
        /// an HTML report of the amounts per keynote.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            List<Element> selectedElements = new List<Element>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                selectedElements.Add(element);
            if (selectedElements.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messagePleaseSelectElements");
                return Result.Failed;
            }
            string path;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Ac.Mui.Localization.GetString("CommandCostReport");
                if (dialog.ShowDialog() != DialogResult.OK)
                    return Result.Cancelled;
                path = dialog.SelectedPath;
            }

            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, Ac.Mui.Localization.GetString("CommandCostReport"));
            new CostReport().Export(commandData, selectedElements, path);
            TransactionUtilities.Commit(transaction);
            return Result.Succeeded;
        }
    }
}
