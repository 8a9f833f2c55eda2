/*
 * Builds the product's Revit ribbon entry at startup. It creates a panel with one drop-down
 * button, titled and identified by the current component, and fills it with command items for
 * classes in this assembly. The finished panel then goes to MenuCreator together with the
 * RibbonTabName parameter of both the current package and the current component. Each command item
 * uses its class's full name as both its identifier and the class to run, takes its text from
 * localization, and points at the executing assembly's path. CurrentComponent and CurrentPackage
 * must be initialized first, because their definitions and parameters are read throughout.
 */
using System.Text;
using System.Reflection;
using Autodesk.Revit.UI;
using Ac.Mui;
using Tallenex.Products;
using Tallenex.Revit.Menu;

namespace Tallenex.Revit.NetworkLicenseLC.Menu
{
    public class CreateMenu
    {
        public static void Create(UIControlledApplication application)
        {
            string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // While this is false, the release-time, get, release and check-for-free-license
            // commands are added below.
            bool hideMessageItemsInMenu = false;
            // While this is true, the eHelp web command is left out of the menu.
            bool hideEHelpMenuItem = true;

            Tallenex.Revit.Menu.Panel panelIbimu = new Tallenex.Revit.Menu.Panel(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);
            Tallenex.Revit.Menu.DropDownButton buttonProduct = new Tallenex.Revit.Menu.DropDownButton(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);                        
            CurrentComponent.SetBitmapForMainButton(buttonProduct);

            panelIbimu.Items.Add(buttonProduct);

            // Command Settings
            buttonProduct.Items.Add(new Command(typeof(Commands.CommandLicenseFileLocation).FullName, Localization.GetString("CommandLicenseFileLocation"), assemblyLocation, typeof(Commands.CommandLicenseFileLocation).FullName));
            // Separators split the drop-down into groups: settings, then release time, then
            // license actions, then the trailing items.
            buttonProduct.Items.Add(new Separator());
            

            if (!hideMessageItemsInMenu)
            {
                buttonProduct.Items.Add(new Command(typeof(Commands.CommandLicenseReleaseTime).FullName, Localization.GetString("CommandLicenseReleaseTime"), assemblyLocation, typeof(Commands.CommandLicenseReleaseTime).FullName));
                buttonProduct.Items.Add(new Separator());

                buttonProduct.Items.Add(new Command(typeof(Commands.CommandGetLicense).FullName, Localization.GetString("CommandGetLicense"), assemblyLocation, typeof(Commands.CommandGetLicense).FullName));
                buttonProduct.Items.Add(new Command(typeof(Commands.CommandReleaseLicense).FullName, Localization.GetString("CommandReleaseLicense"), assemblyLocation, typeof(Commands.CommandReleaseLicense).FullName));
                buttonProduct.Items.Add(new Command(typeof(Commands.CommandCheckForFreeLicense).FullName, Localization.GetString("CommandCheckForFreeLicense"), assemblyLocation, typeof(Commands.CommandCheckForFreeLicense).FullName));
                buttonProduct.Items.Add(new Separator());

            }
            if (!hideEHelpMenuItem)
            {
              buttonProduct.Items.Add(new Command(typeof(Commands.EHelpWeb).FullName, Localization.GetString("CommandEHelp"), assemblyLocation, typeof(Commands.EHelpWeb).FullName, Properties.Resources.icon_16x16_help));
            }

            // About
            buttonProduct.Items.Add(new Command(typeof(Commands.About).FullName, Localization.GetString("CommandAbout"), assemblyLocation, typeof(Commands.About).FullName, Properties.Resources.icon_16x16_about));

            // Only the finished panel is handed over, so every item added above is already in
            // place.
            MenuCreator.Create(application, panelIbimu, CurrentPackage.Package.Parameters.GetValue("RibbonTabName"), CurrentComponent.Component.Parameters.GetValue("RibbonTabName"));
        }//public static void Create(UIControlledApplication application)
    }//public class CreateMenu
}
