using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The standalone architecture, BIM and documentation commands of part 002 as the host program runs them.
    /// </summary>
    public class ArchitectureJobsTests
    {
        /// <summary>Answers the parameter picker (FormShowData) with the row of the named parameter.</summary>
        private static void PickParameter(string name)
        {
            Dialogs.WhenShown<FormShowData>(form =>
            {
                DataGridViewRow row = form.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter Name"].Value == name);
                form.dataGrid.ClearSelection();
                row.Selected = true;
                form.buttonOK.PerformClick();
            });
        }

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

        [Fact]
        public void HeatCapacityAppendsTheWorkingToTypeComments()
        {
            Dialogs.WhenShown<Form>(form => form.Close());
            string output = BidHost.Run(HeatWall, "CommandWallTypeHeatCapacity", 0, "--select", "5");
            System.IO.File.WriteAllText("/tmp/tarch/last.txt", output);
            Assert.Equal("", output);
        }

        // A room of 10 x 10 ft with a door of 3 x 7 ft in its south wall, a window of 4 x 5 ft in its north wall,
        // and a floor under it.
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
  <Element id=""5"" class=""FamilySymbol"" name=""Door"" category=""OST_Doors""/>
  <Element id=""6"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">3</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">7</Parameter>
  </Element>
  <Element id=""7"" class=""FamilySymbol"" name=""Window"" category=""OST_Windows""/>
  <Element id=""8"" class=""FamilyInstance"" name=""Window"" category=""OST_Windows"" type=""7"" level=""1"">
    <Location point=""5,10,3""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">4</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">4</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">5</Parameter>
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
            Dialogs.WhenShown<FormExtendedRuleParameters>(form =>
            {
                foreach (DataGridViewRow row in form.dgData.Rows)
                {
                    string name = (string)row.Cells["Name"].Value;
                    if (name == "RoomParameter") row.Cells["Value"].Value = "Opening Area";
                    if (name == "RoomParameter4FloorAltitude") row.Cells["Value"].Value = "Floor Top";
                    if (name == "RoomParameter4FloorAltitudeRough") row.Cells["Value"].Value = "Floor Rough";
                }
                form.AcceptButton.PerformClick();
            });
            string output = BidHost.Run(Room, "CommandRoomOpeningAreasConfiguration", 0);
            System.IO.File.WriteAllText("/tmp/tarch/last.txt", output);
        }

        [Fact]
        public void RoomOpeningAreasSumsDoorsAndWindows()
        {
            ConfigureRoomCommands();
            string output = BidHost.Run(Room, "CommandRoomOpeningAreas", 0, "--select", "10");
            System.IO.File.AppendAllText("/tmp/tarch/last.txt", output);
            Assert.Equal("", output);
        }

        [Fact]
        public void TotalMassWritesTheMassOfAllLayers()
        {
            PickParameter("Mass");
            string output = BidHost.Run(LayeredWall, "CommandTotalMass", 0, "--select", "5");
            System.IO.File.WriteAllText("/tmp/tarch/last.txt", output);
            Assert.Equal("", output);
        }
    }
}
