using System;
using System.IO;
using Autodesk.Revit.UI;
using Tallenex.Products;

namespace Tallenex.Revit.NetworkLicenseLC
{
    /// <summary>
    /// The add-in's start, named in Tallenex.Revit.NetworkLicenseLC.addin: reads the product file that
    /// ships beside the assembly, checks it and builds the ribbon.
    /// </summary>
    public class App : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            string productFile = Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "Tallenex.Revit.NetworkLicenseLC.Product.xml");
            try
            {
                CurrentPackage.Load(productFile);
                CurrentComponent.Load(productFile);
            }
            catch (Exception)
            {
                // Check() below tells the user that the product information did not load.
            }
            if (!CheckCurrentPackageAndSoftware.Check())
            {
                return Result.Failed;
            }
            Menu.CreateMenu.Create(application);
            return Result.Succeeded;
        }

        /// <summary>A licence still held is given back when the host closes.</summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            if (CurrentComponent.Component != null)
            {
                Core.Core.LicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, false, false);
            }
            return Result.Succeeded;
        }
    }
}
