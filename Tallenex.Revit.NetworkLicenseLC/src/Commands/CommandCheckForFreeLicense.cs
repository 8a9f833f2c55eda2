/*
 * Revit external command that runs the free-license check by handing its inputs to a new Core
 * instance, along with the action name CommandCheckForFreeLicense and an empty action parameter.
 * Core.Start does the work. Afterwards the message Core holds is copied back into Revit's ref
 * parameter, and Core.Result becomes the command's result.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Revit.NetworkLicenseLC.Core;

namespace Tallenex.Revit.NetworkLicenseLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandCheckForFreeLicense : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Tallenex.Revit.NetworkLicenseLC.Core.Core core = new Tallenex.Revit.NetworkLicenseLC.Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            // Core receives the operation as this string, which is the same text as the class
            // name.
            core.action = "CommandCheckForFreeLicense";
            core.actionParam = "";
            core.Start();
            // Revit shows this message text to the user when the returned result is Failed, so it
            // is copied back only after Start has run.
            message = core.message;
            return core.Result;
        }// public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        /// <summary>
        /// Always returns true, so Revit enables this command in every context and for any
        /// selection.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }//        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
    }//public class CommandCheckForFreeLicense : IExternalCommand, IExternalCommandAvailability
}
