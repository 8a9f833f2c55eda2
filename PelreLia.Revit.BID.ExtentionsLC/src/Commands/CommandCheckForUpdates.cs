using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandCheckForUpdates : IExternalCommand
    {
        /// <summary>
        /// Asks the maker's web service whether a newer build of the product than this one (the
        /// assembly's version) is out, and tells the user.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string product = Properties.Resources.ApplicationData_Product;
            Version version = typeof(App).Assembly.GetName().Version;
            string caption = VersionCheck.VersionCheck.GetUpdateFunctionName(1, product);
            bool isUpdateRequired = VersionCheck.VersionCheck.IsUpdateRequiredForCurrentBuild(product, version.Minor, version.Major, version.Build);
            MessageBox.Show(Ac.Mui.Localization.GetString(isUpdateRequired ? "messageUpdateAvailable" : "messageNoUpdateAvailable"), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return Result.Succeeded;
        }
    }
}
