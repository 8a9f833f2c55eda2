using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandElementBrowserCategory : IExternalCommand
    {
        /// <summary>
        /// The modeless browser limited to the category of the selected elements, with its own
        /// (empty) menu controller; without a selected element of a category it does nothing.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Runner runner = new Runner(commandData, Ac.Mui.Localization.GetString("MODIFY2_TEST"));
            foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (element.Category != null)
                    return runner.ModifyElementsModlessBIMView(new Modless_MulticonfigurationController("BID_MEMC02"),
                        new Modify2CommonCommandsCntrollerModlessBimView(), App.LibraryLocation, (BuiltInCategory)element.Category.Id.IntegerValue, false);
            }
            return Result.Cancelled;
        }
    }
}
