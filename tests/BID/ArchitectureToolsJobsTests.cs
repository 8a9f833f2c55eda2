using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.ElementsFilter;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The modeless type browsers and the level sections of the element filter, as the host program runs them.
    /// </summary>
    public class ArchitectureToolsJobsTests : IDisposable
    {
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string configHome = Path.Combine(Path.GetTempPath(), "ArchitectureToolsJobsTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each test starts with no saved settings (under Mono the application data folder follows XDG_CONFIG_HOME).
        /// </summary>
        public ArchitectureToolsJobsTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            if (Directory.Exists(configHome))
                Directory.Delete(configHome, true);
        }

        /// <summary>
        /// Selects the first category of the browser's tree, drags the listed type of the given id out of it and
        /// closes the browser.
        /// </summary>
        private static void DragTypeFromBrowser(int typeId)
        {
            Dialogs.WhenShown<MCategoryBrowserForm>(form =>
            {
                TreeView tree = (TreeView)form.Controls.Find("familyTree", true)[0];
                tree.SelectedNode = tree.Nodes[0];
                ListView list = (ListView)form.Controls.Find("ListViewImages", true)[0];
                ListViewItem item = list.Items.Cast<ListViewItem>().First(i => ((ElementId)i.Tag).IntegerValue == typeId);
                typeof(ListView).GetMethod("OnItemDrag", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new ItemDragEventArgs(MouseButtons.Left, item) });
                form.Close();
            });
        }

        // Two window families in a wall.
        private const string Windows = @"<Model title=""Windows"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1"" material=""-1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;20,0,0""/></Element>
  <Element id=""11"" class=""Family"" name=""Fixed Window"" category=""OST_Windows""/>
  <Element id=""5"" class=""FamilySymbol"" name=""W 1000x1500"" category=""OST_Windows"" family=""11""/>
  <Element id=""12"" class=""Family"" name=""Casement Window"" category=""OST_Windows""/>
  <Element id=""7"" class=""FamilySymbol"" name=""C 600x900"" category=""OST_Windows"" family=""12""/>
</Model>";

        [Fact]
        public void ModelessFamilyBrowserPlacesTheDraggedTypeOfACategory()
        {
            DragTypeFromBrowser(7);
            string output = BidHost.Run(Windows, "CommandProjectFamilyBrowserModeless", 0, "--pick", "3,4,0");
            Assert.Contains("added 14 FamilyInstance \"C 600x900\"", output);
            Assert.Contains("changed 14 Type: \"-1\" -> \"7\"", output);
        }

        // Two wall types.
        private const string WallTypes = @"<Model title=""Walls"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Thin"" category=""OST_Walls""><Layer width=""0.5""/></Element>
  <Element id=""3"" class=""WallType"" name=""Thick"" category=""OST_Walls""><Layer width=""1""/></Element>
</Model>";

        [Fact]
        public void SystemTypeBrowserPlacesTheDraggedWallTypeAtThePicks()
        {
            DragTypeFromBrowser(3);
            string output = BidHost.Run(WallTypes, "CommandElementTypeBrowserModeless", 0, "--pick", "0,20,0", "--pick", "10,20,0");
            Assert.Contains("Wall \"Thick\"", output);
            Assert.Contains("Type: \"-1\" -> \"3\"", output);
        }

        // A wall of 20 ft from Level 1 up to Level 3, and a wall of 10 ft on Level 1.
        private const string Levels = @"<Model title=""Levels"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""Level 1"" category=""OST_Levels""><Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">0</Parameter></Element>
  <Element id=""2"" class=""Level"" name=""Level 2"" category=""OST_Levels""><Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">10</Parameter></Element>
  <Element id=""3"" class=""Level"" name=""Level 3"" category=""OST_Levels""><Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">20</Parameter></Element>
  <Element id=""4"" class=""WallType"" name=""Generic 200"" category=""OST_Walls""><Layer function=""Structure"" width=""0.656"" material=""-1""/></Element>
  <Element id=""5"" class=""Wall"" name=""Generic 200"" category=""OST_Walls"" type=""4"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">20</Parameter>
  </Element>
  <Element id=""6"" class=""Wall"" name=""Generic 200"" category=""OST_Walls"" type=""4"" level=""1""><Location curve=""0,5,0;10,5,0""/></Element>
</Model>";

        [Fact]
        public void FilterElementsFindsTheWallOfALevelSection()
        {
            string shown = null;
            Dialogs.WhenShown<FormElementFiltering>(form =>
            {
                DataGridView grid = (DataGridView)form.Controls.Find("dataGridViewElements", true)[0];
                ((Button)form.Controls.Find("buttonClearFilters", true)[0]).PerformClick();
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["LevelSection"].Value as string == "Level 2").Selected = true;
                ((Button)form.Controls.Find("buttonAddFilter", true)[0]).PerformClick();
                shown = string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Category"].Value + " " + r.Cells["LevelSection"].Value));
                grid.ClearSelection();
                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            string output = BidHost.Run(Levels, "CommandFilterElements", 0);
            // The wall of 20 ft has a row for Level 1 and one for Level 2; the filter keeps the second.
            Assert.Equal("Walls Level 2", shown);
            Assert.Contains("Selection: 5", output);
        }
    }
}
