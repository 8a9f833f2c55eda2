using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.BID.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandElementBrowser : IExternalCommand
    {
        /// <summary>
        /// Browses and edits every element of the selected categories (modal). The browser's
        /// context menu comes from the default menu controller, as in the modeless browser, and
        /// carries the tools that work on the rows. A tool that closes the browser with RefreshData
        /// gets it opened again on the rebuilt data. Edits stay when the dialog ends with OK or with
        /// Adjust View (which closes it to show the model); Cancel undoes them.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            MODIFY2_TEST form = NewBrowser();
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, form.Text);
            DialogResult dialogResult = form.ShowDialog(commandData);
            while (form.ExitCode == FormExitCodes.RefreshData)
            {
                form = NewBrowser();
                dialogResult = form.ShowDialog(commandData);
            }
            if (dialogResult == DialogResult.OK || form.ExitCode == FormExitCodes.AdjustView)
            {
                TransactionUtilities.Commit(transaction);
                return Result.Succeeded;
            }
            TransactionUtilities.RollBack(transaction);
            return Result.Cancelled;
        }

        private static MODIFY2_TEST NewBrowser()
        {
            MODIFY2_TEST form = new MODIFY2_TEST();
            form.BidLibraryLocation = App.LibraryLocation;
            form.FormController = new Modify2BidCntroller();
            MultiConfigurationController2 multiConfigurationController = new MultiConfigurationController2("BID_MEMC02");
            multiConfigurationController.SortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            form.FormMultiConfigurationController = multiConfigurationController;
            return form;
        }
    }
}
