using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandResizeAssemblyByWindow : IExternalCommand
    {
        /// <summary>
        /// Gives each selected window or door an assembly type of its own size: another type of the assembly
        /// family when one fits, else a new one. Each change runs in its own transaction.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            List<int> selectedWindowsIds = new List<int>();
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element is FamilyInstance)
                    selectedWindowsIds.Add(element.Id.IntegerValue);
            }
            if (selectedWindowsIds.Count == 0)
            {
                message = Ac.Mui.Localization.GetString("messageSelectOnlyFamilyInstances");
                return Result.Failed;
            }
            CategoryBrowserController controller = new CategoryBrowserController();
            controller.Initialize(commandData);
            controller.ResizeAssemblyByWindow(selectedWindowsIds);
            return Result.Succeeded;
        }
    }
}
