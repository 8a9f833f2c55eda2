using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The commands of part 002 that place what its library ships, as the host program runs them.
    /// </summary>
    public class LibraryJobsTests
    {
        // Two concrete walls (25 kN/m³, 0.0764 kN/ft³ inside the host) 10 ft long and 4 ft high: the centre of mass of
        // each is its middle. Their level has no solids.
        private const string Walls = @"<Model title=""Gravity"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Material"" name=""Concrete"" category=""OST_Materials"">
    <Parameter name=""Unit weight"" builtin=""PHY_MATERIAL_PARAM_UNIT_WEIGHT"" storage=""Double"">0.0764</Parameter>
  </Element>
  <Element id=""3"" class=""WallType"" name=""Concrete 300"" category=""OST_Walls"">
    <Layer function=""Structure"" width=""1"" material=""2""/>
  </Element>
  <Element id=""4"" class=""Wall"" name=""Concrete 300"" category=""OST_Walls"" type=""3"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">4</Parameter>
  </Element>
  <Element id=""5"" class=""Wall"" name=""Concrete 300"" category=""OST_Walls"" type=""3"" level=""1"">
    <Location curve=""0,10,0;10,10,0""/>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">4</Parameter>
  </Element>
</Model>";

        [Fact]
        public void GravityPointPlacesTheLibraryMarkerAtTheCentreOfMass()
        {
            // The count of placed markers is confirmed with OK.
            Dialogs.WhenShown<Form>(box => box.DialogResult = DialogResult.OK);

            string saved = Path.Combine(Path.GetTempPath(), "bid-gravity-" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                string output = BidHost.Run(Walls, "CommandGravityPoint", 0, "--select", "4", "--save", saved);

                // The marker family comes from the library's "Metric Library" folder; the placed marker is selected.
                Assert.Contains("added 7 Family \"M_Gravity_Center\"", output);
                Assert.Contains("added 9 FamilyInstance \"std\"", output);
                Assert.Contains("Selection: 9", output);
                XElement marker = XDocument.Load(saved).Root.Elements("Element").Single(e => (string)e.Attribute("id") == "9");
                Assert.Equal(new[] { 5.0, 0.0, 2.0 }, ((string)marker.Element("Location").Attribute("point")).Split(',').Select(v => System.Math.Round(double.Parse(v, CultureInfo.InvariantCulture), 6)));
            }
            finally
            {
                File.Delete(saved);
            }
        }

        [Fact]
        public void GravityPointPerElementListsTheLevelAndClosesOnClose()
        {
            // The level is listed, and each wall gets a marker.
            // OK on the count of placed markers, Yes to see the problems, then the modeless list is closed with its Close button.
            // A list that stays open is disposed, so that the host program ends and the test fails instead of waiting.
            string[] listed = null;
            bool stayedOpen = false;
            Dialogs.WhenShown<Form>(count =>
            {
                Dialogs.WhenShown<Form>(problems =>
                {
                    Dialogs.WhenShown<FormShowData>(list =>
                    {
                        listed = list.dataGrid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Id"].Value.ToString()).ToArray();
                        list.buttonCancel.PerformClick();
                        stayedOpen = list.Visible;
                        if (stayedOpen) list.Dispose();
                    });
                    problems.AcceptButton.PerformClick();
                }, f => f != count && f.GetType().Name == "MessageBoxForm");
                count.AcceptButton.PerformClick();
            }, f => f.GetType().Name == "MessageBoxForm");

            string output = BidHost.Run(Walls, "CommandGravityPointPerElement", 0, "--select", "1,4,5");

            Assert.Equal(new[] { "1" }, listed);
            Assert.False(stayedOpen);
            Assert.Contains("added 9 FamilyInstance \"std\"", output);
            Assert.Contains("added 10 FamilyInstance \"std\"", output);
            Assert.Contains("Selection: 9,10", output);
        }
    }
}
