using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWindowAssemblyUpdater : IExternalCommand
    {
        /// <summary>
        /// Turns the window and door assembly updater on, or off when it is on. While it is on, a
        /// window or door whose size changes gets an assembly type of the same size automatically.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            AddInId addInId = commandData.Application.ActiveAddInId;
            WindowUpdater updater = new WindowUpdater(addInId);
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                WindowUpdater.UnregisterUpdater(addInId);
                MessageBoxUtilities.ShowMessage("messageWindowUpdaterTurnedOff", MessageBoxIcon.Information);
            }
            else
            {
                WindowUpdater.RegisterUpdater(addInId);
                MessageBoxUtilities.ShowMessage("messageWindowUpdaterTurnedOn", MessageBoxIcon.Information);
            }
            return Result.Succeeded;
        }
    }
}
