using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandElementBrowserModeless : IExternalCommand
    {
        /// <summary>
        /// Browses and edits the elements of the selected category in a window that stays open
        /// beside the model and follows its changes. The Runner builds the window, with the modeless
        /// menu controller ("Show Selected Elements" above the common tools), and shows it on the
        /// next Idling event.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Runner runner = new Runner(commandData, Ac.Mui.Localization.GetString("MODIFY2_TEST"));
            return runner.ModifyElementsModless(new Modify2CommonCommandsCntrollerModless(), App.LibraryLocation);
        }
    }
}
