using System;
using Tallenex.Products;

namespace Tallenex.Revit.NetworkLicenseLC
{
    class CheckCurrentPackageAndSoftware
    {
        /// <summary>
        /// Each id is read only to make sure it loads. If any read throws, the user is told, the
        /// exception is shown and false is returned.
        /// </summary>
        public static bool Check()
        {
            try
            {
                string dummy = CurrentPackage.Package.Definition.Id; // Check if CurrentPackage.Package has been correctly initialized.
                dummy = CurrentPackage.InstalledPackage.Id; // Check if CurrentPackage.InstalledPackage has been correctly initialized.
                dummy = CurrentComponent.Component.Definition.Id; // Check if CurrentComponent.Component has been correctly initialized.
                dummy = CurrentComponent.InstalledComponent.Id; // Check if CurrentComponent.InstalledComponent has been correctly initialized.
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Unable to load product information." + Environment.NewLine + "Please try to reinstall this product.");
                Tallenex.Gui.Forms.ExceptionHandler.Show(ex);
                return false;
            }
        }//public static bool Check()
    }//class CheckCurrentPackageAndSoftware
}
