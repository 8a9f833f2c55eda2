using Autodesk.Revit.UI;

namespace Tallenex.Revit.NetworkLicenseLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class About : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Shows the product, its version and the licence file location.
        /// Core does the work, selected by this action name, with no extra argument.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Tallenex.Revit.NetworkLicenseLC.Core.Core core = new Tallenex.Revit.NetworkLicenseLC.Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "About";
            core.actionParam = "";
            core.Start();
            message = core.message;
            return core.Result;
        }// public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        /// <summary>
        /// Always true, so the command is offered in every context.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }//        public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
    }//public class About : IExternalCommand, IExternalCommandAvailability
}
