/*
 * Runs two virtual grid commands through BidHost.Run against a small XML model of a 20 by 20 space
 * bounded by four walls. Dialog handlers are registered with Dialogs.WhenShown before each run, so
 * they fill in and confirm the forms the command opens during that run. The first test places
 * diffusers directly. The second test places a generic-model grid placeholder, saves the resulting
 * model to a temporary file, and runs the sprinkler command on that saved model with the
 * placeholder selected. ChooseType and Flatten find a family type in the type browser's tree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The virtual grid commands of part 002 as the host program runs them.
    /// </summary>
    public class VirtualGridJobsTests : OwnSettings
    {
        // A 20 ft square space bounded by four walls, and one diffuser type to place in it.
        private const string Room = @"<Model title=""Grid"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""0.5"" material=""-1""/></Element>
  <Element id=""3"" class=""Family"" name=""Diffuser"" category=""OST_DuctTerminal""/>
  <Element id=""4"" class=""FamilySymbol"" name=""600x600"" category=""OST_DuctTerminal"" family=""3""/>
  <Element id=""11"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;20,0,0""/></Element>
  <Element id=""12"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""20,0,0;20,20,0""/></Element>
  <Element id=""13"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""20,20,0;0,20,0""/></Element>
  <Element id=""14"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,20,0;0,0,0""/></Element>
  <Element id=""20"" class=""Mechanical.Space"" name=""Office"" category=""OST_MEPSpaces"" level=""1"">
    <Location point=""10,10,0""/>
    <Boundary>
      <Segment curve=""0,0,0;20,0,0"" element=""11""/>
      <Segment curve=""20,0,0;20,20,0"" element=""12""/>
      <Segment curve=""20,20,0;0,20,0"" element=""13""/>
      <Segment curve=""0,20,0;0,0,0"" element=""14""/>
    </Boundary>
  </Element>
</Model>";

        [Fact]
        public void InsertPlacesDiffusersOnAGridInTheSpace()
        {
            // Three in X typed and applied, the box "distribute by calculated throw" left as shown;
            // a mistyped length first keeps the form open.
            ChooseType("600x600");
            // Set inside the handler so that, after Run, the test can assert the first OK click
            // with a bad length left the form's DialogResult unset.
            DialogResult mistyped = DialogResult.None;
            Dialogs.WhenShown<FormExtendedRuleParameters>(form =>
            {
                // First throws if no row is named Number_X, which fails the test instead of
                // silently placing the default count.
                form.dgData.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == "Number_X").Cells["Value"].Value = "3";
                form.buttonApply.PerformClick();
                Button ok = form.Controls.Find("buttonOK", true).OfType<Button>().First();
                DataGridViewCell wallDistance = form.dgData.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Name"].Value == "Min_Distance_From_Wall").Cells["Value"];
                object shown = wallDistance.Value;
                // "2S" is not a valid length. The shown value saved just above is restored before
                // the second OK, so that click goes through with the form's own wall distance.
                wallDistance.Value = "2S";
                ok.PerformClick();
                mistyped = form.DialogResult;
                wallDistance.Value = shown;
                ok.PerformClick();
            });

            // Each --pick pairs an element id with a point: first space 20 at its centre, then
            // wall 11 at the midpoint of its 0,0 to 20,0 curve.
            string output = BidHost.Run(Room, "CommandVirtualGridInsert", 0, "--pick", "20@10,10,0", "--pick", "11@10,0,0");

            Assert.Equal(DialogResult.None, mistyped);
            // Counts output lines that report an added 600x600 instance. Six are expected with
            // Number_X set to 3.
            Assert.Equal(6, Regex.Matches(output, "added \\d+ FamilyInstance \"600x600\"").Count);
        }

        [Fact]
        public void SprinklersFillAGridPlacedInAnEarlierRun()
        {
            // The grid's placeholder is a generic model marked for sprinklers.
            string room = Room.Replace(@"<Element id=""3"" class=""Family"" name=""Diffuser"" category=""OST_DuctTerminal""/>
  <Element id=""4"" class=""FamilySymbol"" name=""600x600"" category=""OST_DuctTerminal"" family=""3""/>", @"<Element id=""3"" class=""Family"" name=""Placement"" category=""OST_GenericModel""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Sprinkler Grid"" category=""OST_GenericModel"" family=""3""><Parameter name=""T4R_Placement_Object_Category"" storage=""String"">Sprinkler</Parameter></Element>
  <Element id=""5"" class=""Family"" name=""Pendent"" category=""OST_Sprinklers""/>
  <Element id=""6"" class=""FamilySymbol"" name=""K80"" category=""OST_Sprinklers"" family=""5""/>");
            // The placement run writes its resulting model here through --save. The sprinkler run
            // reads it back as its model, and the file is deleted afterwards.
            string saved = System.IO.Path.GetTempFileName();
            ChooseType("Sprinkler Grid");
            Dialogs.WhenShown<FormExtendedRuleParameters>(form =>
                form.Controls.Find("buttonOK", true).OfType<Button>().First().PerformClick());
            string placed = BidHost.Run(room, "CommandVirtualGridInsert", 0, "--pick", "20@10,10,0", "--pick", "11@10,0,0", "--save", saved);
            // Group 1 captures the id of the placed Sprinkler Grid instance. The sprinkler run
            // selects that id to find the grid.
            string grid = Regex.Match(placed, "added (\\d+) FamilyInstance \"Sprinkler Grid\"").Groups[1].Value;

            // Registered before the second run because the sprinkler command opens the type
            // browser again to pick the sprinkler type.
            ChooseType("K80");
            string output = BidHost.Run(System.IO.File.ReadAllText(saved), "CommandVirtualGridSprinklers", 0, "--select", grid);
            System.IO.File.Delete(saved);

            Assert.Equal(4, Regex.Matches(output, "added \\d+ FamilyInstance \"K80\"").Count);
        }

        // Chooses the family type in the type browser when it shows.
        private static void ChooseType(string type)
        {
            Dialogs.WhenShown<CategoryBrowserForm>(form =>
            {
                TreeView families = form.Controls.Find("familyTree", true).OfType<TreeView>().First();
                // Flatten searches every level of the tree, so a type nested under a category node
                // is still found. First throws if no node has that text.
                families.SelectedNode = Flatten(families.Nodes).First(n => n.Text == type);
                ListView types = form.Controls.Find("ListViewImages", true).OfType<ListView>().First();
                // Takes whichever type the list shows first for the chosen node.
                types.Items[0].Selected = true;
                form.Controls.Find("buttonOK", true).OfType<Button>().First().PerformClick();
            });
        }

        /// <summary>
        /// Walks the tree depth first, yielding each node before its children, lazily as the caller
        /// enumerates.
        /// </summary>
        private static IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Flatten(node.Nodes)) yield return child;
            }
        }
    }
}
