// Stand-in for the maker's shared library (Tallenex.Revit.Menu), written from the add-in's calls:
// builds the host's ribbon tab, panel and buttons from a Panel description.
using Autodesk.Revit.UI;

namespace Tallenex.Revit.Menu
{
    public static class MenuCreator
    {
        /// <summary>
        /// The component's tab name wins over the package's; the tab is created unless it already exists.
        /// </summary>
        public static void Create(UIControlledApplication application, Panel panel, string packageTabName, string componentTabName)
        {
            string tabName = string.IsNullOrEmpty(componentTabName) ? packageTabName : componentTabName;
            try
            {
                application.CreateRibbonTab(tabName);
            }
            catch (System.Exception)
            {
                // The tab exists already: another add-in of the package made it.
            }
            RibbonPanel ribbonPanel = application.CreateRibbonPanel(tabName, panel.Text);

            foreach (DropDownButton button in panel.Items)
            {
                PulldownButtonData buttonData = new PulldownButtonData(button.Id, button.Text);
                buttonData.Image = button.Image;
                buttonData.LargeImage = button.LargeImage;
                PulldownButton pulldown = (PulldownButton)ribbonPanel.AddItem(buttonData);

                foreach (MenuItem item in button.Items)
                {
                    Command command = item as Command;
                    if (command == null)
                    {
                        pulldown.AddSeparator();
                        continue;
                    }
                    PushButtonData commandData = new PushButtonData(command.Id, command.Text, command.AssemblyPath, command.ClassName);
                    // The add-in's commands say themselves when they are available.
                    commandData.AvailabilityClassName = command.ClassName;
                    commandData.Image = command.Image;
                    pulldown.AddPushButton(commandData);
                }
            }
        }
    }
}
