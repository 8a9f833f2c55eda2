using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.ElementsFilter;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The standalone architecture, BIM and documentation commands of part 002 as the host program runs them.
    /// </summary>
    public class ArchitectureJobsTests : OwnSettings
    {
        // A wall of 10 ft³ with a structural layer (unit weight 10) and an insulation layer (unit weight 1) of equal width.
        private const string LayeredWall = @"<Model title=""Mass"" units=""METRIC"">
  <Element id=""1"" class=""MaterialGeneric"" name=""Concrete"" category=""OST_Materials"">
    <Parameter name=""Unit Weight"" builtin=""PHY_MATERIAL_PARAM_UNIT_WEIGHT"" storage=""Double"">10</Parameter>
  </Element>
  <Element id=""2"" class=""MaterialGeneric"" name=""Insulation"" category=""OST_Materials"">
    <Parameter name=""Unit Weight"" builtin=""PHY_MATERIAL_PARAM_UNIT_WEIGHT"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""3"" class=""WallType"" name=""Layered"" category=""OST_Walls"">
    <Layer function=""Structure"" width=""0.5"" material=""1""/>
    <Layer function=""Insulation"" width=""0.5"" material=""2""/>
  </Element>
  <Element id=""4"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""5"" class=""Wall"" name=""Layered"" category=""OST_Walls"" type=""3"" level=""4"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Volume"" builtin=""HOST_VOLUME_COMPUTED"" storage=""Double"" readonly=""true"">10</Parameter>
    <Parameter name=""Mass"" storage=""Double"">0</Parameter>
  </Element>
</Model>";

        /// <summary>
        /// The layered wall again, but with materials that hold a Csph value and a density, and a
        /// type whose Type Comments already hold "C:". The heat-capacity working is appended after
        /// that text.
        /// </summary>
        private const string HeatWall = @"<Model title=""Heat"" units=""METRIC"">
  <Element id=""1"" class=""Material"" name=""Concrete"" category=""OST_Materials"">
    <Parameter name=""Csph"" storage=""Double"">0.84</Parameter>
    <Parameter name=""Density"" builtin=""STRUCTURAL_MATERIAL_PARAM_DENSITY"" storage=""Double"">56.633693184</Parameter>
  </Element>
  <Element id=""2"" class=""Material"" name=""Insulation"" category=""OST_Materials"">
    <Parameter name=""Csph"" storage=""Double"">1.0</Parameter>
    <Parameter name=""Density"" builtin=""STRUCTURAL_MATERIAL_PARAM_DENSITY"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""3"" class=""WallType"" name=""Layered"" category=""OST_Walls"">
    <Parameter name=""Type Comments"" builtin=""ALL_MODEL_TYPE_COMMENTS"" storage=""String"">C:</Parameter>
    <Layer function=""Structure"" width=""0.5"" material=""1""/>
    <Layer function=""Insulation"" width=""0.5"" material=""2""/>
  </Element>
  <Element id=""4"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""5"" class=""Wall"" name=""Layered"" category=""OST_Walls"" type=""3"" level=""4"">
    <Location curve=""0,0,0;10,0,0""/>
  </Element>
</Model>";

        /// <summary>
        /// The expected text shows how the working is built for each face. The outside face counts
        /// 0.1 of concrete as 0.84 * 200000 * 0.1 = 16800. The inside face starts on insulation, so
        /// its bracket stays empty and its result is 0.
        /// </summary>
        [Fact]
        public void HeatCapacityAppendsTheWorkingToTypeComments()
        {
            // Any form the command shows is closed at once so the run can go on; the result is
            // read only from the change log.
            Dialogs.WhenShown<Form>(form => form.Close());
            // Element 5 is the wall; the command writes to its type, element 3.
            string output = BidHost.Run(HeatWall, "CommandWallTypeHeatCapacity", 0, "--select", "5");
            // 0.1 m of each face counts: outside 0.1 m of concrete (0.84 x 2000 kg/m³ / 0.01), inside insulation at once.
            Assert.Contains("changed 3 Type Comments: \"C:\" -> \"C:\n Search Depth = 0.1 ki = (  ) = 0\n Search Depth = 0.1 ke = ( (0.84 * 200000*0.1) ) = 16800\"", output.Replace("\r\n", "\n"));
        }

        // A room of 10 x 10 ft with a door of 3 x 7 ft in its south wall, a window of 4 x 5 ft in its north wall,
        // a floor of parquet on concrete under it,
        // and the room parameters the room commands write.
        private const string Room = @"<Model title=""Rooms"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls"">
    <Layer function=""Structure"" width=""0.5"" material=""-1""/>
  </Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
  </Element>
  <Element id=""4"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""10,10,0;0,10,0""/>
  </Element>
  <Element id=""11"" class=""Family"" name=""Single Door"" category=""OST_Doors""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Door"" category=""OST_Doors"" family=""11""/>
  <Element id=""6"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">3</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">7</Parameter>
  </Element>
  <Element id=""12"" class=""Family"" name=""Fixed Window"" category=""OST_Windows""/>
  <Element id=""7"" class=""FamilySymbol"" name=""Window"" category=""OST_Windows"" family=""12""/>
  <Element id=""8"" class=""FamilyInstance"" name=""Window"" category=""OST_Windows"" type=""7"" level=""1"">
    <Location point=""5,10,3""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">4</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">4</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">5</Parameter>
  </Element>
  <Element id=""30"" class=""Material"" name=""Concrete"" category=""OST_Materials""/>
  <Element id=""31"" class=""Material"" name=""Parquet"" category=""OST_Materials""/>
  <Element id=""32"" class=""FloorType"" name=""Floor"" category=""OST_Floors"">
    <Layer function=""Finish1"" width=""0.1"" material=""31""/>
    <Layer function=""Structure"" width=""0.4"" material=""30""/>
  </Element>
  <Element id=""33"" class=""Floor"" name=""Floor"" category=""OST_Floors"" type=""32"" level=""1"">
    <Parameter name=""Height Offset From Level"" builtin=""FLOOR_HEIGHTABOVELEVEL_PARAM"" storage=""Double"">0.5</Parameter>
    <Boundary>
      <Segment curve=""0,0,0;10,0,0""/><Segment curve=""10,0,0;10,10,0""/><Segment curve=""10,10,0;0,10,0""/><Segment curve=""0,10,0;0,0,0""/>
    </Boundary>
  </Element>
  <Element id=""10"" class=""Architecture.Room"" name=""Office"" category=""OST_Rooms"" level=""1"">
    <Location point=""5,5,0""/>
    <Parameter name=""Name"" builtin=""ROOM_NAME"" storage=""String"">Office</Parameter>
    <Parameter name=""Opening Area"" storage=""Double"" type=""Area"">0</Parameter>
    <Parameter name=""Floor Top"" storage=""Double"" type=""Length"">0</Parameter>
    <Parameter name=""Floor Rough"" storage=""Double"" type=""Length"">0</Parameter>
    <Boundary>
      <Segment curve=""0,0,0;10,0,0"" element=""3""/><Segment curve=""10,0,0;10,10,0""/>
      <Segment curve=""10,10,0;0,10,0"" element=""4""/><Segment curve=""0,10,0;0,0,0""/>
    </Boundary>
  </Element>
</Model>";

        /// <summary>Saves the settings of the room commands: the room parameters they write.</summary>
        private static void ConfigureRoomCommands()
        {
            // Registered before the configuration run, because that run opens the settings form
            // and this handler fills it in.
            Dialogs.WhenShown<FormExtendedRuleParameters>(form =>
            {
                // Rows are matched by the setting name in their "Name" cell; rows with other names
                // keep their values.
                foreach (DataGridViewRow row in form.dgData.Rows)
                {
                    // A row whose Name cell is null never matches any of the four names, so it is
                    // left alone.
                    string name = (string)row.Cells["Name"].Value;
                    // The opening-area command writes its sum to this room parameter, which the
                    // Room model starts at 0.
                    if (name == "RoomParameter") row.Cells["Value"].Value = "Opening Area";
                    // These two names set where the floor-elevation command writes the top of the
                    // finished floor and the top of the rough floor.
                    if (name == "RoomParameter4FloorAltitude") row.Cells["Value"].Value = "Floor Top";
                    if (name == "RoomParameter4FloorAltitudeRough") row.Cells["Value"].Value = "Floor Rough";
                    // FloorsMaterial takes a list of material names rather than a single value.
                    // Naming Concrete marks the floor layer whose top counts as the rough floor.
                    if (name == "FloorsMaterial")
                        ((RuleParameter)row.Cells["RuleParameter"].Value).DataSource.ValueStrings = new List<string> { "Concrete" };
                }
                // Accepting the form is what makes the configuration run keep these values; the
                // later command runs in the same test read them back.
                form.AcceptButton.PerformClick();
            });
            // Only the settings matter here; the configuration run's own output is not checked.
            BidHost.Run(Room, "CommandRoomOpeningAreasConfiguration", 0);
        }

        /// <summary>
        /// The settings have to be saved before the run, because the command reads its target
        /// parameter from them.
        /// </summary>
        [Fact]
        public void RoomOpeningAreasSumsDoorsAndWindows()
        {
            // Without this call the commands would not know which room parameters to write.
            ConfigureRoomCommands();
            // Room 10's boundary names walls 3 and 4. Door 6 is hosted by wall 3 (3 x 7 = 21 ft²)
            // and window 8 by wall 4 (4 x 5 = 20 ft²), which gives 41.
            string output = BidHost.Run(Room, "CommandRoomOpeningAreas", 0, "--select", "10");
            // 3 x 7 + 4 x 5 ft²
            Assert.Contains("changed 10 Opening Area: \"0\" -> \"41\"", output);
        }

        /// <summary>
        /// Floor 33 sits 0.5 ft above level 1. Its parquet layer is 0.1 ft and its concrete layer
        /// 0.4 ft.
        /// </summary>
        [Fact]
        public void RoomFloorElevationsWritesTheTopAndTheRoughFloor()
        {
            // FloorsMaterial = Concrete, set here, is what tells the command which layer is the
            // rough floor.
            ConfigureRoomCommands();
            // The room is selected; the floors under it are found by the command.
            string output = BidHost.Run(Room, "CommandRoomFloorElevations", 0, "--select", "10");
            // The top of the floor, and the top of its concrete under 0.1 ft of parquet.
            Assert.Contains("changed 10 Floor Top: \"0\" -> \"0.5\"", output);
            // The rough floor is 0.5 - 0.1 = 0.4: the floor top less the parquet layer above the
            // concrete.
            Assert.Contains("changed 10 Floor Rough: \"0\" -> \"0.4\"", output);
        }

        // Three walls, two of one type and one of another.
        private const string ThreeWalls = @"<Model title=""Walls"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Thin"" category=""OST_Walls""><Layer width=""0.5""/></Element>
  <Element id=""3"" class=""WallType"" name=""Thick"" category=""OST_Walls""><Layer width=""1""/></Element>
  <Element id=""4"" class=""Wall"" name=""Thin"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;10,0,0""/></Element>
  <Element id=""5"" class=""Wall"" name=""Thin"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,5,0;10,5,0""/></Element>
  <Element id=""6"" class=""Wall"" name=""Thick"" category=""OST_Walls"" type=""3"" level=""1""><Location curve=""0,9,0;10,9,0""/></Element>
</Model>";

        /// <summary>
        /// With no selection the command first asks for categories, then for the quantity column,
        /// and then shows the grouped grid. Each of the three forms gets its own handler.
        /// </summary>
        [Fact]
        public void AnalyseQuantitiesGroupsTheChosenCategoryByTypeWithTotals()
        {
            // Filled in by the last handler while the run is in progress, and read only after
            // BidHost.Run returns.
            string rows = null;
            // Without a selection the walls are chosen in the category dialog.
            Dialogs.WhenShown<FormShowData>(form =>
            {
                // Every row is set, so every category other than Walls is unchecked.
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                    row.Cells["Selection"].Value = (string)row.Cells["Category"].Value == "Walls";
                // OK in the category dialog leads on to the column choice that the next handler
                // answers.
                form.buttonOK.PerformClick();
            });
            // The quantity is chosen as a column, totalled per group of category, family and type.
            Dialogs.WhenShown<SelectElementsForm4Agregation>(form =>
            {
                // Only the res_Quantity row ends up selected, so buttonAdd moves just that column
                // into the aggregation.
                foreach (DataGridViewRow row in form.dgAvailable.Rows)
                    row.Selected = (string)row.Cells["Name"].Value == "res_Quantity";
                ((Button)form.Controls.Find("buttonAdd", true)[0]).PerformClick();
                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            // The result form is the last one shown. It is cancelled once its grid has been read.
            Dialogs.WhenShown<FormAnalyseQuantities1>(form =>
            {
                // The grid is read only after this button is pressed; the test takes it that the
                // click fills the grid.
                form.elementBrowser.bidBrowser.GenericButton.PerformClick();
                DataGridView grid = form.elementBrowser.bidBrowser.DataGridView;
                // Each row becomes "Category Type Quantity", and the rows are sorted so the check
                // does not depend on grid order. "Walls Thick" sorts before "Walls Thin" because
                // 'c' comes before 'n'.
                rows = string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Category"].Value + " " + r.Cells["Type"].Value + " " + r.Cells["res_Quantity"].Value).OrderBy(r => r));
                form.CancelButton.PerformClick();
            });
            // No "--select" is passed, so the run starts at the category dialog.
            BidHost.Run(ThreeWalls, "CommandAnalyseQuantities", 0);
            // Walls 4 and 5 share type Thin and wall 6 alone has Thick, so the counts are 2 and 1.
            Assert.Equal("Walls Thick 1;Walls Thin 2", rows);
        }

        /// <summary>
        /// The browser form is shown twice. The first handler must act only on the first instance,
        /// and a second handler with a predicate takes the reopened one.
        /// </summary>
        [Fact]
        public void ElementBrowserAddsTheCategoryCheckedBesideThePreselectedOne()
        {
            // Holds the categories the category dialog had already checked when it opened.
            string[] offered = null;
            // Keeps the first browser instance so that the second handler can tell the reopened
            // form apart from it.
            MODIFY2_TEST first = null;
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                first = form;
                // This button opens the category dialog that the next handler answers.
                form.elementBrowser.bidBrowser.GenericButton1.PerformClick();
            });
            // The walls of the selection come preselected; the doors are checked as well.
            Dialogs.WhenShown<FormShowData>(form =>
            {
                // The checked rows are read before anything is changed, so this records what the
                // preselection produced on its own.
                offered = form.dataGrid.Rows.Cast<DataGridViewRow>().Where(r => (bool)r.Cells["Selection"].Value).Select(r => (string)r.Cells["Category"].Value).ToArray();
                // First throws if no row is named Doors, which would fail the test inside the
                // handler.
                form.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Category"].Value == "Doors").Cells["Selection"].Value = true;
                // Accepting reopens the browser on walls and doors.
                form.buttonOK.PerformClick();
            });
            // The browser opens again on the elements of the categories chosen, which it selects.
            Dialogs.WhenShown<MODIFY2_TEST>(form => form.buttonOK.PerformClick(), form => first != null && form != first);
            // Wall 3 is the only element selected, so Walls is the only category that should
            // arrive checked.
            string output = BidHost.Run(Room, "CommandElementBrowser", 0, "--select", "3");
            Assert.Equal(new[] { "Walls" }, offered);
            // Walls 3 and 4 and door 6 are every wall and door in the Room model. The window and
            // the room are not included.
            Assert.Contains("Selection: 3,4,6", output);
        }

        [Fact]
        public void FilterElementsSelectsTheChosenDoor()
        {
            // Records the distinct categories the filter dialog listed, joined by ';'.
            string rows = null;
            Dialogs.WhenShown<FormElementFiltering>(form =>
            {
                // The grid is found by its control name anywhere in the form's control tree; the
                // [0] index throws if it is missing.
                DataGridView grid = (DataGridView)form.Controls.Find("dataGridViewElements", true)[0];
                // Distinct collapses the rows to their categories, so one door row and many door
                // rows both give "Doors".
                rows = string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Category"].Value.ToString()).Distinct());
                // Clearing first makes the door row the only selected row when OK is pressed.
                grid.ClearSelection();
                // The row is matched by its Type cell, which is "Door" for instance 6.
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Type"].Value == "Door").Selected = true;
                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            // No selection is passed, so the dialog's contents come only from the filter state.
            string output = BidHost.Run(Room, "CommandFilterElements", 0);
            // With no saved filter the dialog lists the doors; the row chosen replaces the selection.
            Assert.Equal("Doors", rows);
            Assert.Contains("Selection: 6", output);
        }

        /// <summary>
        /// One beam with the mark B-01. The assembly tests name their assemblies, views and sheet
        /// after this mark.
        /// </summary>
        private const string Beam = @"<Model title=""Assembly"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Family"" name=""Beam"" category=""OST_StructuralFraming""/>
  <Element id=""3"" class=""FamilySymbol"" name=""B1"" category=""OST_StructuralFraming"" family=""2""/>
  <Element id=""4"" class=""FamilyInstance"" name=""B1"" category=""OST_StructuralFraming"" type=""3"" level=""1"">
    <Location point=""0,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">B-01</Parameter>
  </Element>
</Model>";

        [Fact]
        public void CreateAssembliesMakesANamedAssemblyWithViewsAndSheet()
        {
            // The views and the sheet are named from the assembly's new name, so the rename has to
            // happen before they are named for these strings to match.
            string output = BidHost.Run(Beam, "CommandCreateAssemblies", 0, "--select", "4");
            Assert.Contains("added 7 AssemblyInstance", output);
            // Revit gives the default name "Assembly 1", and the command then renames it to the
            // beam's mark.
            Assert.Contains("changed 7 Name: \"Assembly 1\" -> \"B-01\"", output);
            Assert.Contains("added 8 View3D \"B-01 - 3D Ortho\"", output);
            Assert.Contains("added 14 ViewSheet \"B-01 - Sheet\"", output);
        }

        /// <summary>
        /// The mark B:01 cannot become a name, so the default name stays and the sheet's name is
        /// built from it.
        /// </summary>
        [Fact]
        public void CreateAssembliesKeepsRevitsNameWhenTheMarkIsNoValidName()
        {
            // Revit refuses ':' in a type name, whatever suffix is added.
            string output = BidHost.Run(Beam.Replace(">B-01<", ">B:01<"), "CommandCreateAssemblies", 0, "--select", "4");
            // The instance is still added; only the rename is skipped.
            Assert.Contains("added 7 AssemblyInstance \"Assembly 1\"", output);
            Assert.Contains("added 14 ViewSheet \"Assembly 1 - Sheet\"", output);
        }

        /// <summary>
        /// Two beams with the same mark need two distinct assembly names.
        /// </summary>
        [Fact]
        public void CreateAssembliesGivesASecondAssemblyOfTheSameMarkANumberedName()
        {
            // Adds beam 5 at x = 10 with the same mark B-01 as beam 4.
            string model = Beam.Replace("</Model>", @"  <Element id=""5"" class=""FamilyInstance"" name=""B1"" category=""OST_StructuralFraming"" type=""3"" level=""1"">
    <Location point=""10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">B-01</Parameter>
  </Element>
</Model>");
            string output = BidHost.Run(model, "CommandCreateAssemblies", 0, "--select", "4,5");
            // The first assembly takes the mark as it is.
            Assert.Contains("changed 8 Name: \"Assembly 1\" -> \"B-01\"", output);
            // The second cannot reuse "B-01", so "1" is appended, giving "B-011". The ids differ
            // from the single-beam test because the first assembly also made views and a sheet.
            Assert.Contains("changed 17 Name: \"Assembly 2\" -> \"B-011\"", output);
        }

        // A 3 ft door in a wall with a 1 ft structural layer, and two lintel types of 4 and 6 ft.
        private const string DoorAndLintels = @"<Model title=""Lintel"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1"" material=""-1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;20,0,0""/></Element>
  <Element id=""11"" class=""Family"" name=""Single Door"" category=""OST_Doors""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Door"" category=""OST_Doors"" family=""11""/>
  <Element id=""6"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">3</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">7</Parameter>
  </Element>
  <Element id=""20"" class=""Family"" name=""Lintel"" category=""OST_StructuralFraming""/>
  <Element id=""21"" class=""FamilySymbol"" name=""L 6"" category=""OST_StructuralFraming"" family=""20"">
    <Parameter name=""Length"" storage=""Double"">6</Parameter><Parameter name=""b"" storage=""Double"">1</Parameter><Parameter name=""MinSupport"" storage=""Double"">0.5</Parameter>
  </Element>
  <Element id=""22"" class=""FamilySymbol"" name=""L 4"" category=""OST_StructuralFraming"" family=""20"">
    <Parameter name=""Length"" storage=""Double"">4</Parameter><Parameter name=""b"" storage=""Double"">1</Parameter><Parameter name=""MinSupport"" storage=""Double"">0.5</Parameter>
  </Element>
</Model>";

        /// <summary>
        /// The type chosen in the dialog is L 6, but the expected result is L 4, so the command
        /// picks its own type from the lintel family.
        /// </summary>
        [Fact]
        public void InsertLintelPlacesTheShortestFittingTypeOverTheDoor()
        {
            // Handles the type dialog that the command opens for a lintel type.
            Dialogs.WhenShown<CategoryBrowserForm>(form =>
            {
                // The tree's levels are category, family and type. Expanding it makes all the type
                // nodes reachable by the walk below.
                TreeView tree = (TreeView)form.Controls.Find("familyTree", true)[0];
                tree.ExpandAll();
                // The walk goes from every category node to its families and then to their types.
                // First throws if no type is named L 6.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).SelectMany(f => f.Nodes.Cast<TreeNode>()).First(t => t.Text == "L 6");
                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            // Door 6, hosted by wall 3, is the opening over which the lintel goes.
            string output = BidHost.Run(DoorAndLintels, "CommandInsertLintel", 0, "--select", "6");
            // L 4 matches the door's 3 ft plus the 0.5 ft MinSupport at each end (3 + 0.5 + 0.5 =
            // 4), and L 6 is longer.
            Assert.Contains("added 24 FamilyInstance \"L 4\"", output);
            // The door stands at 5,0,0 and is 7 ft high, so the expected point lies on the door's
            // axis at its top.
            Assert.Contains("changed 24 Location: \"5,0,7\"", output);
        }

        // A window of type 1000 x 1500 mm linked to an assembly type of 1200 x 1500 mm; the instance holds no size of its own.
        private const string WindowAndAssembly = @"<Model title=""Window"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1"" material=""-1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;20,0,0""/></Element>
  <Element id=""20"" class=""Family"" name=""Assembly Window"" category=""OST_Windows""/>
  <Element id=""21"" class=""FamilySymbol"" name=""A 1200x1500"" category=""OST_Windows"" family=""20"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">3.937007874</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">4.921259843</Parameter>
  </Element>
  <Element id=""11"" class=""Family"" name=""Fixed Window"" category=""OST_Windows""/>
  <Element id=""5"" class=""FamilySymbol"" name=""W 1000x1500"" category=""OST_Windows"" family=""11"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">3.280839895</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">4.921259843</Parameter>
    <Parameter name=""assembly"" storage=""ElementId"">21</Parameter>
  </Element>
  <Element id=""6"" class=""FamilyInstance"" name=""W 1000x1500"" category=""OST_Windows"" type=""5"" level=""1"">
    <Location point=""5,0,3""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">0</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">0</Parameter>
  </Element>
</Model>";

        /// <summary>
        /// Window 6 holds zero sizes of its own, so its size has to come from its type and from the
        /// assembly type linked through the "assembly" parameter.
        /// </summary>
        [Fact]
        public void ResizeWindowByAssemblyGivesTheWindowATypeOfTheAssemblySize()
        {
            string output = BidHost.Run(WindowAndAssembly, "CommandResizeWindowByAssembly", 0, "--select", "6");
            // The new window type is named only from the assembly's size, without the assembly
            // family's prefix.
            Assert.Contains("added 23 FamilySymbol \"1200x1500\"", output);
            // The new type starts as a copy of the window type's width and then takes the
            // assembly's width. The expected text is left open after the new value, so any
            // trailing digits still match.
            Assert.Contains("changed 23 Width: \"3.280839895\" -> \"3.937007874", output);
            // Only the instance moves to the new type; type 5 itself is left as it was.
            Assert.Contains("changed 6 Type: \"5\" -> \"23\"", output);
        }

        // The instance holds no size of its own, so the new assembly type is named after the window type's size.
        [Fact]
        public void ResizeAssemblyByWindowNamesTheNewAssemblyTypeAfterTheWindowSize()
        {
            // The same model, run the other way round: here the assembly type is resized to match
            // the window.
            string output = BidHost.Run(WindowAndAssembly, "CommandResizeAssemblyByWindow", 0, "--select", "6");
            // The name comes from type 5's size, because instance 6 holds zeros.
            Assert.Contains("added 23 FamilySymbol \"1000x1500\"", output);
            // The link on the window type is moved to the new assembly type, and type 21 stays as
            // it is.
            Assert.Contains("changed 5 assembly: \"21\" -> \"23\"", output);
        }

        // Two types of other sizes in the window family hold the name of the assembly's size and that name with the suffix " 1".
        [Fact]
        public void ResizeWindowByAssemblyNamesTheNewTypeWithTheFirstSuffixFreeInTheWindowFamily()
        {
            // Two types are inserted into the window family before instance 6. They carry the
            // assembly's size name and that name plus " 1", but sizes of 1 x 1.
            string model = WindowAndAssembly.Replace(@"  <Element id=""6""", @"  <Element id=""7"" class=""FamilySymbol"" name=""1200x1500"" category=""OST_Windows"" family=""11"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">1</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""8"" class=""FamilySymbol"" name=""1200x1500 1"" category=""OST_Windows"" family=""11"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">1</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""6""");
            string output = BidHost.Run(model, "CommandResizeWindowByAssembly", 0, "--select", "6");
            // Both "1200x1500" and "1200x1500 1" are taken, so the first free suffix is " 2". The
            // other types' sizes do not match, so neither is reused.
            Assert.Contains("added 23 FamilySymbol \"1200x1500 2\"", output);
            Assert.Contains("changed 6 Type: \"5\" -> \"23\"", output);
        }

        /// <summary>Chooses the type of the given name in the replace dialog's tree of families and confirms.</summary>
        private static void ChooseType(CategoryBrowserForm form, string type)
        {
            // Single throws if the form holds zero controls, or more than one, named familyTree.
            TreeView tree = (TreeView)form.Controls.Find("familyTree", true).Single();
            tree.ExpandAll();
            // Only the first category node is searched, through its families down to their types.
            // First throws if no type carries the given text.
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == type);
            ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
        }

        /// <summary>Closes the message box that shows a failed replacement over the replace dialog, so that the command ends.</summary>
        private static void CloseErrorMessage()
        {
            // The predicate matches only a form whose class is named MessageBoxForm while a
            // CategoryBrowserForm is open, so other forms are left to their own handlers.
            Dialogs.WhenShown<Form>(box => box.Close(), f => f.GetType().Name == "MessageBoxForm" && Dialogs.Open().OfType<CategoryBrowserForm>().Any());
        }

        // A window of 1000 x 1500 mm in a wall, a casement family with types of 600 x 900 and 1000 x 1500 mm, and an assembly
        // type of 1200 x 1500 mm.
        private const string WindowAndCasements = @"<Model title=""Window"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1"" material=""-1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;20,0,0""/></Element>
  <Element id=""20"" class=""Family"" name=""Assembly Window"" category=""OST_Windows""/>
  <Element id=""21"" class=""FamilySymbol"" name=""A 1200x1500"" category=""OST_Windows"" family=""20"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">3.937007874</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">4.921259843</Parameter>
  </Element>
  <Element id=""11"" class=""Family"" name=""Fixed Window"" category=""OST_Windows""/>
  <Element id=""5"" class=""FamilySymbol"" name=""W 1000x1500"" category=""OST_Windows"" family=""11"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">3.280839895</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">4.921259843</Parameter>
  </Element>
  <Element id=""12"" class=""Family"" name=""Casement Window"" category=""OST_Windows""/>
  <Element id=""7"" class=""FamilySymbol"" name=""C 600x900"" category=""OST_Windows"" family=""12"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">1.968503937</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">2.952755906</Parameter>
  </Element>
  <Element id=""8"" class=""FamilySymbol"" name=""C 1000x1500"" category=""OST_Windows"" family=""12"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">3.280839895</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">4.921259843</Parameter>
  </Element>
  <Element id=""6"" class=""FamilyInstance"" name=""W 1000x1500"" category=""OST_Windows"" type=""5"" level=""1"">
    <Location point=""5,0,3""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
  </Element>
</Model>";

        // The window keeps its size with the casement type chosen (600 x 900) or the one of its size, whichever has the assembly:
        // with the chosen one, the type of its size without an assembly is passed over and a new type of that size made; with
        // the other, that type is taken. Either way the assembly is fitted to the window's size.
        [Theory]
        [InlineData("C 600x900", "23", "24")]
        [InlineData("C 1000x1500", "8", "23")]
        public void ReplaceWindowsKeepingTheSizeFitsTheAssemblyOfTheChosenOrTheFoundType(string typeWithAssembly, string newType, string newAssembly)
        {
            // The "assembly" parameter, pointing at type 21, is inserted right after the opening
            // tag of the casement type named by the data row. The other casement type keeps no
            // assembly.
            string model = WindowAndCasements.Replace(@"""" + typeWithAssembly + @""" category=""OST_Windows"" family=""12"">", @"""" + typeWithAssembly + @""" category=""OST_Windows"" family=""12"">
    <Parameter name=""assembly"" storage=""ElementId"">21</Parameter>");
            // Both data rows choose C 600x900; only which type holds the assembly differs between
            // them.
            Dialogs.WhenShown<CategoryBrowserForm>(form => ChooseType(form, "C 600x900"));
            // The message-box handler is registered before the run, because a failed replacement
            // would otherwise block the command from ending.
            CloseErrorMessage();
            string output = BidHost.Run(model, "CommandReplaceType", 0, "--select", "6");
            // In the first row, C 1000x1500 has no assembly, so new type 23 is made and its
            // assembly becomes 24. In the second row, type 8 already holds the assembly, which is
            // refitted as new type 23.
            Assert.Contains("changed " + newType + " assembly: \"21\" -> \"" + newAssembly + "\"", output);
            // In both rows the window ends up on the type that holds the refitted assembly.
            Assert.Contains("changed 6 Type: \"5\" -> \"" + newType + "\"", output);
        }

        // A curtain wall of 1000 x 1500 mm in a wall, and a window family with a type of that size without an assembly and one of
        // 600 x 900 mm whose assembly type's size is locked.
        private const string CurtainWallAndWindows = @"<Model title=""Curtain"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1"" material=""-1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;20,0,0""/></Element>
  <Element id=""4"" class=""WallType"" name=""Glazing"" kind=""Curtain"" category=""OST_Walls""/>
  <Element id=""9"" class=""Wall"" name=""Glazing"" category=""OST_Walls"" type=""4"" level=""1"">
    <Location curve=""5,0,0;8.280839895,0,0""/>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">4.921259843</Parameter>
    <Parameter name=""Base Offset"" builtin=""WALL_BASE_OFFSET"" storage=""Double"">3</Parameter>
  </Element>
  <Element id=""20"" class=""Family"" name=""Assembly Window"" category=""OST_Windows""/>
  <Element id=""21"" class=""FamilySymbol"" name=""A 1200x1500"" category=""OST_Windows"" family=""20"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"" readonly=""true"">3.937007874</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"" readonly=""true"">4.921259843</Parameter>
  </Element>
  <Element id=""11"" class=""Family"" name=""Fixed Window"" category=""OST_Windows""/>
  <Element id=""5"" class=""FamilySymbol"" name=""W 600x900"" category=""OST_Windows"" family=""11"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">1.968503937</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">2.952755906</Parameter>
    <Parameter name=""assembly"" storage=""ElementId"">21</Parameter>
  </Element>
  <Element id=""8"" class=""FamilySymbol"" name=""W 1000x1500"" category=""OST_Windows"" family=""11"">
    <Parameter name=""Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">3.280839895</Parameter>
    <Parameter name=""Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">4.921259843</Parameter>
  </Element>
</Model>";

        // The type of the curtain wall's size has no assembly, so it is passed over and a type of that size is made.
        [Fact]
        public void ReplaceCurtainWallWithWindowPassesOverTheTypeOfItsSizeWithoutAnAssembly()
        {
            // Exceptions thrown inside the handler are kept here and asserted after the run. The
            // handler still presses OK, so the run can end.
            Exception error = null;
            // The browser opens on curtain wall 9, and the replacement is started from its grid's
            // context menu.
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    // Every row is selected, so the menu command acts on the curtain wall.
                    grid.SelectAll();
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    // Showing the menu raises its Opening event before the item is looked up by
                    // name.
                    menu.Show(grid, 1, 1);
                    // The indexer returns null when no item has this name, and the click below
                    // then throws into the catch.
                    ToolStripItem item = menu.Items["menuItemReplaceCurtainWallWithWindow"];
                    // The menu is closed before the click, which acts on the item directly.
                    menu.Close();
                    // Registered before the click, because the click opens the type dialog.
                    Dialogs.WhenShown<CategoryBrowserForm>(browser => ChooseType(browser, "W 600x900"));
                    item.PerformClick();
                }
                catch (Exception e)
                {
                    // Keeping the exception, rather than letting it out of the handler, leaves the
                    // failure for the Assert.Null below.
                    error = e;
                }
                // Closing the browser lets CommandElementBrowser return its output.
                form.buttonOK.PerformClick();
            });
            // A failed replacement shows a message box over the type dialog, and this handler
            // closes it.
            CloseErrorMessage();
            string output = BidHost.Run(CurtainWallAndWindows, "CommandElementBrowser", 0, "--select", "9");
            // Checked first, so that an exception in the handler is reported before any missing
            // output line.
            Assert.Null(error);
            // W 1000x1500 matches the curtain wall's size but has no assembly, so the command
            // makes a new type of that size rather than using it.
            Assert.Contains("added 23 FamilySymbol \"1000x1500\"", output);
            // Old type -1 shows that element 26 is a new window placed in the curtain wall's
            // place.
            Assert.Contains("changed 26 Type: \"-1\" -> \"23\"", output);
        }

        // A wall and a title block.
        private const string WallAndTitleBlock = @"<Model title=""Blueprint"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1"" material=""-1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;10,0,0""/></Element>
  <Element id=""4"" class=""Family"" name=""A3"" category=""OST_TitleBlocks""/>
  <Element id=""5"" class=""FamilySymbol"" name=""A3 Landscape"" category=""OST_TitleBlocks"" family=""4""/>
</Model>";

        [Fact]
        public void BlueprintSheetsShowEachSelectedElementFromThreeSides()
        {
            // Holds any exception thrown inside the browser handler, which is checked after the
            // run.
            Exception error = null;
            // The blueprint form opens from the browser's menu item, so this handler is registered
            // before the run.
            Dialogs.WhenShown<CreateBuePrintForm>(form =>
            {
                ((TextBox)form.Controls.Find("textBoxScale", true)[0]).Text = "50";
                ((TextBox)form.Controls.Find("textBoxSheetName", true)[0]).Text = "Blueprints";
                // Accepting carries the scale and the sheet name into the sheet the command
                // creates.
                form.AcceptButton.PerformClick();
            });
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    // As in the curtain-wall test, all rows are selected and the menu is shown
                    // before its item is read.
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    grid.SelectAll();
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    menu.Show(grid, 1, 1);
                    // A missing item gives null here, and the click below then throws into the
                    // catch.
                    ToolStripItem item = menu.Items["miCreateBluePrint"];
                    menu.Close();
                    item.PerformClick();
                }
                catch (Exception e)
                {
                    error = e;
                }
                form.buttonOK.PerformClick();
            });
            // Wall 3 is the element shown from three sides. Title block A3 Landscape is the only
            // title block in the model.
            string output = BidHost.Run(WallAndTitleBlock, "CommandElementBrowser", 0, "--select", "3");
            Assert.Null(error);
            // Each view name carries the element's id after the side.
            Assert.Contains("\"Front - 3\"", output);
            Assert.Contains("\"Side - 3\"", output);
            Assert.Contains("\"Top - 3\"", output);
            Assert.Contains("ViewSheet", output);
            // The sheet starts as "Sheet 1" and takes the name typed into textBoxSheetName.
            Assert.Contains("Name: \"Sheet 1\" -> \"Blueprints\"", output);
        }

        // 5 ft³ of the structural layer weigh 50, 5 ft³ of insulation 5 (force units); the mass is written in tonnes,
        // the volume in m³.
        [Theory]
        [InlineData("CommandTotalMass", "0.00170945")]
        [InlineData("CommandStructureMass", "0.00155404")]
        [InlineData("CommandStructureVolume", "0.14158")]
        public void LayerMassAndVolumeAreWrittenIntoTheChosenParameter(string command, string value)
        {
            // The target parameter is picked before the run, and Mass is the parameter wall 5
            // holds at 0.
            BidHost.PickParameter("Mass");
            // The same layered wall is used for all three commands; only the figure written
            // differs.
            string output = BidHost.Run(LayeredWall, command, 0, "--select", "5");
            // The expected text is a prefix, so digits past those shown still match. 0.00155404 /
            // 0.00170945 ≈ 50 / 55, the structural share of the total mass, and 5 ft³ ≈ 0.14158
            // m³.
            Assert.Contains("changed 5 Mass: \"0\" -> \"" + value, output);
        }

        // The structural layer's concrete also finishes the inside face (0.5 + 0.25 ft of concrete, 0.25 ft of
        // insulation): 7.5 ft³ of concrete, of which 5 ft³ are structural, weigh 75, 2.5 ft³ of insulation 2.5.
        [Theory]
        [InlineData("CommandTotalMass", "0.00240877")]
        [InlineData("CommandStructureVolume", "0.14158")]
        public void LayersOfOneMaterialShareItsVolume(string command, string value)
        {
            // The 0.5 ft insulation layer becomes 0.25 ft of insulation followed by a 0.25 ft
            // Finish1 layer of material 1, the concrete.
            string model = LayeredWall.Replace(@"<Layer function=""Insulation"" width=""0.5"" material=""2""/>",
                @"<Layer function=""Insulation"" width=""0.25"" material=""2""/>
    <Layer function=""Finish1"" width=""0.25"" material=""1""/>");
            BidHost.PickParameter("Mass");
            // Against the layered wall, the total rises in the ratio 77.5 / 55: 0.00170945 × 77.5
            // / 55 ≈ 0.00240877.
            string output = BidHost.Run(model, command, 0, "--select", "5");
            // The structural layer is still 0.5 ft, so the structure volume stays 0.14158 m³ even
            // though more concrete is present.
            Assert.Contains("changed 5 Mass: \"0\" -> \"" + value, output);
        }

        /// <summary>
        /// Selects the first category of the browser's tree, drags the listed type of the given id out of it and
        /// closes the browser; gives the dragged item's caption once the browser has been shown.
        /// </summary>
        private static Func<string> DragTypeFromBrowser(int typeId)
        {
            // Set only once the browser is shown during the run. Reading it through the returned
            // function delays the read until after the run.
            string caption = null;
            // The handler is registered here, and a later BidHost.Run must show the form for it to
            // act.
            Dialogs.WhenShown<MCategoryBrowserForm>(form =>
            {
                TreeView tree = (TreeView)form.Controls.Find("familyTree", true)[0];
                // Selecting the first category fills ListViewImages with that category's types.
                tree.SelectedNode = tree.Nodes[0];
                ListView list = (ListView)form.Controls.Find("ListViewImages", true)[0];
                // Each item's Tag holds the type's ElementId, and the item is matched on its
                // integer value. First throws if no item carries typeId.
                ListViewItem item = list.Items.Cast<ListViewItem>().First(i => ((Autodesk.Revit.DB.ElementId)i.Tag).IntegerValue == typeId);
                // The caption is taken before the drag, while the item is certain to be in the
                // list.
                caption = item.Text;
                // ListView.OnItemDrag is protected, so it is called through reflection to raise
                // ItemDrag as a left-button drag of the item would.
                typeof(ListView).GetMethod("OnItemDrag", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new ItemDragEventArgs(MouseButtons.Left, item) });
                // The form is closed right after the drag, so the command goes on to place the
                // dragged type.
                form.Close();
            });
            // Callers that do not need the caption can ignore the returned function.
            return () => caption;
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
            // Type 7 is C 600x900 in the family Casement Window.
            Func<string> caption = DragTypeFromBrowser(7);
            // The "--pick" point gives the place for the new instance.
            string output = BidHost.Run(Windows, "CommandProjectFamilyBrowserModeless", 0, "--pick", "3,4,0");
            // The caption has the form "family: type".
            Assert.Equal("Casement Window: C 600x900", caption());
            Assert.Contains("added 14 FamilyInstance \"C 600x900\"", output);
            // Old type -1 marks a new instance, which is then set to the dragged type 7.
            Assert.Contains("changed 14 Type: \"-1\" -> \"7\"", output);
        }

        // Two windows in the wall, and a skylight family (4 curtain cells) that ordinary windows are not replaced with.
        [Fact]
        public void ReplaceWindowsGivesBothTheChosenTypeOfAnotherWindowFamily()
        {
            // Adds the skylight family and type, and two W 1000x1500 windows, 21 and 22, hosted by
            // wall 3.
            string model = Windows.Replace("</Model>", @"  <Element id=""13"" class=""Family"" name=""Skylight"" category=""OST_Windows"">
    <Parameter name=""Maximum Number of Curtain Cells"" builtin=""CURTAIN_WALL_PANELS_MAX_NUMBER_OF_CURTAIN_CELLS"" storage=""Integer"">4</Parameter>
  </Element>
  <Element id=""8"" class=""FamilySymbol"" name=""S 800x800"" category=""OST_Windows"" family=""13""/>
  <Element id=""21"" class=""FamilyInstance"" name=""W 1000x1500"" category=""OST_Windows"" type=""5"" level=""1"">
    <Location point=""5,0,3""/><Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
  </Element>
  <Element id=""22"" class=""FamilyInstance"" name=""W 1000x1500"" category=""OST_Windows"" type=""5"" level=""1"">
    <Location point=""12,0,3""/><Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
  </Element>
</Model>");
            // Records the family names under the first category of the type dialog.
            string[] offered = null;
            Dialogs.WhenShown<CategoryBrowserForm>(form =>
            {
                TreeView tree = (TreeView)form.Controls.Find("familyTree", true).Single();
                tree.ExpandAll();
                // Read after ExpandAll but before a type is chosen.
                offered = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                // The choice is C 600x900 from Casement Window.
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == "C 600x900");
                ((CheckBox)form.Controls.Find("checkBoxKeepOldDimensions", true).Single()).Checked = false;
                ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
            });
            // Both windows are selected, so one choice in the dialog has to serve both.
            string output = BidHost.Run(model, "CommandReplaceType", 0, "--select", "21,22");
            // The skylight family is missing from the list and the other two come in alphabetical
            // order, so the assertion checks both the filter and the order.
            Assert.Equal(new[] { "Casement Window", "Fixed Window" }, offered);
            // With checkBoxKeepOldDimensions cleared, the chosen type 7 is used as it stands; no
            // new type is made.
            Assert.Contains("changed 21 Type: \"5\" -> \"7\"", output);
            Assert.Contains("changed 22 Type: \"5\" -> \"7\"", output);
        }

        [Fact]
        public void SystemTypeBrowserPlacesTheDraggedWallTypeAtThePicks()
        {
            // The caption is not needed here, so the returned function is dropped. Type 3 is the
            // wall type Thick.
            DragTypeFromBrowser(3);
            // Two picks give the new wall's start and end.
            string output = BidHost.Run(ThreeWalls, "CommandElementTypeBrowserModeless", 0, "--pick", "0,20,0", "--pick", "10,20,0");
            Assert.Contains("Wall \"Thick\"", output);
            // Old type -1 marks the new wall, which is then set to the dragged type 3.
            Assert.Contains("Type: \"-1\" -> \"3\"", output);
        }

        [Fact]
        public void SystemTypeBrowserFindsTheTypesByTheirFamilyName()
        {
            // "Basic" is the family of the two basic wall types and the name of a curtain wall type.
            string model = ThreeWalls.Replace("</Model>", @"  <Element id=""7"" class=""WallType"" name=""Basic Glazing"" kind=""Curtain"" category=""OST_Walls""/>
</Model>");
            // Stays null if the browser never opens; the failure message allows for that.
            string[] found = null;
            Dialogs.WhenShown<MCategoryBrowserForm>(form =>
            {
                // The search box is found by its control name, and Filter is pressed after the
                // text is set.
                form.Controls.Find("textBoxSearch", true)[0].Text = "Basic";
                ((Button)form.Controls.Find("buttonFilter", true)[0]).PerformClick();
                // The captions are read in list order, since SequenceEqual also checks the order.
                found = ((ListView)form.Controls.Find("ListViewImages", true)[0]).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                form.Close();
            });
            // No pick and no selection are given; the run is only there to show the browser.
            string output = BidHost.Run(model, "CommandElementTypeBrowserModeless", 0);
            // The failure message adds the run's output and the captions found, joined by '|'.
            // "Basic Glazing" contains "Basic" but is expected to be missing, because the match is
            // on family name.
            Assert.True(found != null && found.SequenceEqual(new[] { "Basic Wall: Thin", "Basic Wall: Thick" }), output + string.Join("|", found ?? new string[0]));
        }

        [Fact]
        public void SystemTypeBrowserSketchesAFloorOfTheDraggedFloorTypeThroughThePicks()
        {
            // Adds floor type 7 with a single 0.82 ft layer.
            string model = ThreeWalls.Replace("</Model>", @"  <Element id=""7"" class=""FloorType"" name=""Slab 250"" category=""OST_Floors""><Layer width=""0.82""/></Element>
</Model>");
            // The floor type is dragged, so the picks that follow sketch its outline.
            DragTypeFromBrowser(7);
            // Receives the model as it stands after the run, as XML.
            string saved;
            // Four picks outline a rectangle from 0 to 20 in x and from 20 to 35 in y.
            string output = BidHost.RunAndSave(model, "CommandElementTypeBrowserModeless", out saved,
                "--pick", "0,20,0", "--pick", "20,20,0", "--pick", "20,35,0", "--pick", "0,35,0");
            Assert.Contains("Floor \"Slab 250\"", output);
            Assert.Contains("Type: \"-1\" -> \"7\"", output);
            // Single throws if the saved model holds no Floor element, or more than one.
            XElement floor = XDocument.Parse(saved).Root.Elements("Element").Single(e => (string)e.Attribute("class") == "Floor");
            // The segments run between the picks in order, and the last one closes back to the
            // first pick.
            Assert.Equal(new[] { "0,20,0;20,20,0", "20,20,0;20,35,0", "20,35,0;0,35,0", "0,35,0;0,20,0" },
                floor.Descendants("Segment").Select(x => (string)x.Attribute("curve")));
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

        /// <summary>
        /// Wall 5 runs 20 ft up from Level 1 and so spans the sections of Levels 1 and 2. Wall 6
        /// sits only on Level 1.
        /// </summary>
        [Fact]
        public void FilterElementsFindsTheWallOfALevelSection()
        {
            // Records the rows left after the filter, as "category type level".
            string shown = null;
            Dialogs.WhenShown<FormElementFiltering>(form =>
            {
                DataGridView grid = (DataGridView)form.Controls.Find("dataGridViewElements", true)[0];
                ((Button)form.Controls.Find("buttonClearFilters", true)[0]).PerformClick();
                grid.ClearSelection();
                // "as string" gives null for an empty cell rather than throwing, so such rows just
                // fail the match.
                grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["LevelSection"].Value as string == "Level 2").Selected = true;
                ((Button)form.Controls.Find("buttonAddFilter", true)[0]).PerformClick();
                // Read after the filter is added, so it holds only the rows the filter kept.
                shown = string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Category"].Value + " " + r.Cells["Type"].Value + " " + r.Cells["LevelSection"].Value));
                // The selection is cleared before OK. The expected selection still holds wall 5,
                // the element of the row that was kept.
                grid.ClearSelection();
                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
            });
            string output = BidHost.Run(Levels, "CommandFilterElements", 0);
            // The wall of 20 ft has a row for Level 1 and one for Level 2; the filter keeps the second.
            Assert.Equal("Walls Generic 200 Level 2", shown);
            // Wall 6 does not reach Level 2, so only wall 5 is selected.
            Assert.Contains("Selection: 5", output);
        }
    }
}
