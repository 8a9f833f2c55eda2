/*
 * Revit external command for the license release time that passes its command data, message and
 * elements to a new Core instance. It names the action CommandLicenseReleaseTime with an empty
 * parameter, then calls Start. The message Core leaves is written back to Revit's ref parameter,
 * and Core.Result is returned as the command result.
 */
using System.Windows.Forms;
using Tallenex.Revit.NetworkLicenseLC.Core;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.NetworkLicenseLC.Commands
{ 
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandLicenseReleaseTime : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Tallenex.Revit.NetworkLicenseLC.Core.Core core = new Tallenex.Revit.NetworkLicenseLC.Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            // This action string is the only thing that tells Core which operation to run for this
            // command.
            core.action = "CommandLicenseReleaseTime";
            core.actionParam = "";
            core.Start();
            // Copying the message back after Start lets Revit show any text Core set when the
            // result reports failure.
            message = core.message;
            return core.Result;
        }// public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        /// <summary>
        /// Returns true unconditionally, so the command stays enabled whatever the selection or
        /// view.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }//        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
    }//public class CommandLicenseReleaseTime : IExternalCommand, IExternalCommandAvailability
}
