/*
 * Runs BID commands through BidHost on small XML models and checks the change log the host prints.
 * Where RunAndSave is used, it also checks the model XML the host saves. Every dialog a command
 * will raise is answered by a handler queued with Dialogs.WhenShown before the run starts, so the
 * queuing must come first; the handlers then drive the forms' grids, menus and buttons. Handlers
 * that can fail keep the exception in a captured variable and still close their form so the
 * command can finish; the test rethrows it with the output afterwards. Commands chained with
 * --command run in one session, which is how state left by the first command is tested in the
 * second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The part 002 jobs that rest on what the model keeps between runs (extensible storage, view settings,
    /// linked models) and on several commands in one session.
    /// </summary>
    public class ModelJobsTests
    {
        [Fact]
        public void TurnOffRexDynamicUpdateSwitchesOffTheStoredReinforcementSettings()
        {
            // The project information carries one RexDynamicUpdate entity with updating switched
            // on and a map that holds only DReinfBeam, set to True.
            const string model = @"<Model title=""Rex"" units=""METRIC"">
  <Schema guid=""a374c6a6-0384-41a3-b052-7947262d222f"" name=""RexDynamicUpdate"" vendor=""ADSK"" writeAccess=""Vendor"">
    <Field name=""EnableDynamicUpdate"" type=""Boolean""/>
    <Field name=""DynamicUpdateExtensions"" type=""Boolean"" container=""Map"" key=""String""/>
  </Schema>
  <Element id=""1"" class=""ProjectInfo"" name=""Project Information"" category=""OST_ProjectInformation"">
    <Entity schema=""a374c6a6-0384-41a3-b052-7947262d222f"">
      <Field name=""EnableDynamicUpdate"">True</Field>
      <Field name=""DynamicUpdateExtensions""><Item key=""DReinfBeam"">True</Item></Field>
    </Entity>
  </Element>
</Model>";
            string output = BidHost.Run(model, "CommandTurnOffREXDynamicUpdate", 0);

            Assert.Contains("changed 1 entity RexDynamicUpdate.EnableDynamicUpdate: \"True\" -> \"False\"", output);
            // The command rewrites the map with more keys, each False. The log shortens long
            // values, so only the start of the new map, ending in "F...", can be matched.
            Assert.Contains("\"{DReinfBeam=True}\" -> \"{DReinfBeam=False, DReinfColumn=False, DReinfFootingSpread=F...\"", output);
        }

        [Fact]
        public void ViewCategoriesVisibilityShowsViewsAndSheetsInTheActiveView()
        {
            // The active view 20 hides two categories, and only Views is expected to be shown
            // again.
            const string model = @"<Model title=""Views"" units=""METRIC"" activeView=""20"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""20"" class=""ViewPlan"" name=""Level 1"" category=""OST_Views"" level=""1"" viewType=""FloorPlan"">
    <HiddenCategory category=""OST_Views""/>
    <HiddenCategory category=""OST_Walls""/>
  </Element>
</Model>";
            string savedModel;
            // RunAndSave also hands back the saved XML, so what stays hidden can be checked as
            // well as what the log says changed.
            string output = BidHost.RunAndSave(model, "CommandViewCategoriesVisibility", out savedModel);

            Assert.Contains("changed 20 visibility of Views: \"hidden\" -> \"visible\"", output);
            // Views is no longer hidden while Walls still is: the command unhides the one category
            // and leaves the others as they were.
            Assert.DoesNotContain("<HiddenCategory category=\"OST_Views\"", savedModel);
            Assert.Contains("<HiddenCategory category=\"OST_Walls\"", savedModel);
        }

        [Fact]
        public void ManageSchemasErasesTheChosenSchemaWithItsEntities()
        {
            // Two schemas, of which only Notes has an entity, on element 5; the test erases Notes
            // and checks that Keep survives.
            const string model = @"<Model title=""Schemas"" units=""METRIC"">
  <Schema guid=""0b8f6a3e-1c55-4d0e-9b53-7a3d54f0c001"" name=""Notes""><Field name=""Text"" type=""String""/></Schema>
  <Schema guid=""0b8f6a3e-1c55-4d0e-9b53-7a3d54f0c002"" name=""Keep""><Field name=""Count"" type=""Int32""/></Schema>
  <Element id=""5"" class=""Level"" name=""L1"" category=""OST_Levels"">
    <Entity schema=""0b8f6a3e-1c55-4d0e-9b53-7a3d54f0c001""><Field name=""Text"">checked</Field></Entity>
  </Element>
</Model>";
            // Collects every schema name the grid lists, to prove both schemas were offered before
            // one is erased.
            List<string> listed = new List<string>();
            // The delete item joins the grid's menu once the form has been shown.
            WhenShownAndReady<FormShowData>(form => form.GridContextMenuStrip.Items.ContainsKey("miDeleteSchemas"), form =>
            {
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                {
                    listed.Add((string)row.Cells["SchemaName"].Value);
                    // Selection is set on each row by name, so every row but Notes ends up
                    // deselected.
                    row.Selected = (string)row.Cells["SchemaName"].Value == "Notes";
                }
                // As a right-click on the grid opens its menu: Mono gives the menu its source control only then.
                typeof(ContextMenuStrip).GetMethod("SetSourceControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(form.GridContextMenuStrip, new object[] { form.dataGrid });
                // The menu is shown at a point inside the grid and its delete item is clicked;
                // then the menu and the form are closed so the command can go on and log the
                // erasure.
                form.GridContextMenuStrip.Show(form.dataGrid, 1, 1);
                form.GridContextMenuStrip.Items["miDeleteSchemas"].PerformClick();
                form.GridContextMenuStrip.Close();
                form.Close();
            });

            string output = BidHost.Run(model, "CommandManageSchemas", 0);

            Assert.Contains("Notes", listed);
            Assert.Contains("Keep", listed);
            // Erasing Notes also removes its entity from element 5, while Keep, left unselected,
            // is not erased.
            Assert.Contains("erased schema \"Notes\" 0b8f6a3e-1c55-4d0e-9b53-7a3d54f0c001 with the entities of 5", output);
            Assert.DoesNotContain("erased schema \"Keep\"", output);
        }

        [Fact]
        public void ShowParameterToolTipsListsTheToolTipsTheParameterCreatorStored()
        {
            // The building-energy parameter creator stores the tool-tips of the library's space data sheet on the
            // Project Information; the tool-tips command, run next in the session, lists them.
            const string model = @"<Model title=""Tips"" units=""METRIC"">
  <Element id=""2"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""5"" class=""Mechanical.Space"" name=""Office"" category=""OST_MEPSpaces"" level=""2""/>
</Model>";
            List<string> shown = new List<string>();
            // Waits until the grid has rows, then copies each row as its name and tool-tip and
            // closes the form so the session can end.
            WhenShownAndReady<FormShowData>(form => form.dataGrid.Rows.Count > 0, form =>
            {
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                    shown.Add(row.Cells["Name"].Value + ": " + row.Cells["ToolTip"].Value);
                form.Close();
            });

            // The tool-tips command runs second in the same session, so it can only list what the
            // parameter creator stored in the first step.
            string output = BidHost.Run(model, "CommandCreateBuildingEnergyParameters", 0, "--command", BidHost.Commands + "CommandShowParameterToolTips");

            // Both the order and the count must match; on failure the message shows what was
            // listed and the host output.
            Assert.True(shown.SequenceEqual(new[] { "Teta_i_w: Patalpos oro temperatūra šildymo sezonu °C", "Šilta patalpa: Šildoma patalpa" }),
                string.Join("\n", shown) + "\n" + output);
        }

        [Fact]
        public void IfcToPipesGivesThePipeItsLevelAndTheSizeLessTheInsulationSetInTheSession()
        {
            // The IFC pipe is a cylinder of radius 0.25 ft along X at height 10. Its instance
            // names L1, but L2, at elevation 9, is also below it.
            const string model = @"<Model title=""Ifc"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""><Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">0</Parameter></Element>
  <Element id=""2"" class=""Level"" name=""L2"" category=""OST_Levels""><Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">9</Parameter></Element>
  <Element id=""3"" class=""Plumbing.PipeType"" name=""Standard"" category=""OST_PipeCurves"">
    <Parameter name=""Type Name"" builtin=""SYMBOL_NAME_PARAM"" storage=""String"">Standard</Parameter>
  </Element>
  <Element id=""4"" class=""Family"" name=""IfcPipe"" category=""OST_PipeCurves""/>
  <Element id=""5"" class=""FamilySymbol"" name=""IfcPipe"" category=""OST_PipeCurves"" family=""4""/>
  <Element id=""6"" class=""FamilyInstance"" name=""IfcPipe"" category=""OST_PipeCurves"" type=""5"" level=""1"">
    <Location point=""0,0,10""/>
    <Cylinder start=""0,0,10"" end=""10,0,10"" radius=""0.25""/>
  </Element>
</Model>";
            // The configuration takes 25 mm of pipe insulation for the session, after OK on a mistyped value has
            // left it open; the conversion deletes its source.
            DialogResult mistyped = DialogResult.None;
            // Pressing OK on "2S" must leave the form open with no dialog result, which mistyped
            // records. Pressing OK on "25" then closes it.
            Dialogs.WhenShown<FormRuleParameters>(form =>
            {
                Button ok = form.Controls.Find("buttonOK", true).OfType<Button>().First();
                form.ruleParameterSetControl.dataGrid.Rows[0].Cells["Value"].Value = "2S";
                ok.PerformClick();
                mistyped = form.DialogResult;
                form.ruleParameterSetControl.dataGrid.Rows[0].Cells["Value"].Value = "25";
                ok.PerformClick();
            });
            // Two message boxes follow, answered Yes and then OK. Each handler takes only a box
            // that has its button.
            AnswerMessageBox("Yes");
            AnswerMessageBox("OK");
            string savedModel;
            // The configuration runs first and the conversion of the selected element 6 runs next,
            // so the 25 mm set in the session applies to the pipe.
            string output = BidHost.RunAndSave(model, "CommandIfcConfiguration", out savedModel, "--select", "6", "--command", BidHost.Commands + "CommandIfcToPipes");

            Assert.Equal(DialogResult.None, mistyped);
            // 152.4 mm outside, less twice the insulation, is 102 mm on the pipe sizes.
            Match pipe = Regex.Match(output, "added (\\d+) Pipe \"Standard\"");
            Assert.True(pipe.Success, output);
            // Radius 0.25 ft gives a 0.5 ft, 152.4 mm diameter; less 2 x 25 mm that is 102.4 mm,
            // and 102 mm / 304.8 = 0.33464566929133854 ft replaces the 0.0833 ft the pipe was
            // added with.
            Assert.Contains("changed " + pipe.Groups[1].Value + " Diameter: \"0.083333333333333329\" -> \"0.33464566929133854\"", output);
            // The source instance is deleted once the pipe stands in its place.
            Assert.Contains("deleted 6", output);
            // The saved pipe, found by the id taken from the log, is on level 2 rather than on the
            // level 1 its source named.
            Assert.Matches("<Element id=\"" + pipe.Groups[1].Value + "\" class=\"Plumbing.Pipe\"[^>]* level=\"2\"", savedModel);
        }

        [Fact]
        public void IfcToDuctsTakesTheWidthFromTheHorizontalSideAndTheHeightFromTheVertical()
        {
            // Two IFC boxes along X: 6 is 1 ft wide and 2 ft high, 7 is 2 ft wide and 1 ft high.
            const string model = @"<Model title=""Ifc"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""><Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">0</Parameter></Element>
  <Element id=""3"" class=""Mechanical.DuctType"" name=""Rectangular Duct"" category=""OST_DuctCurves"">
    <Parameter name=""Type Name"" builtin=""SYMBOL_NAME_PARAM"" storage=""String"">Rectangular Duct</Parameter>
  </Element>
  <Element id=""4"" class=""Family"" name=""IfcDuct"" category=""OST_DuctCurves""/>
  <Element id=""5"" class=""FamilySymbol"" name=""IfcDuct"" category=""OST_DuctCurves"" family=""4""/>
  <Element id=""6"" class=""FamilyInstance"" name=""IfcDuct"" category=""OST_DuctCurves"" type=""5"" level=""1"">
    <Location point=""0,0,10""/>
    <Box min=""0,0,10"" max=""10,1,12""/>
  </Element>
  <Element id=""7"" class=""FamilyInstance"" name=""IfcDuct"" category=""OST_DuctCurves"" type=""5"" level=""1"">
    <Location point=""0,5,10""/>
    <Box min=""0,5,10"" max=""10,7,11""/>
  </Element>
</Model>";
            AnswerMessageBox("No");
            AnswerMessageBox("OK");
            // Both boxes are converted in one run, and the two message boxes are answered No and
            // then OK.
            string output = BidHost.Run(model, "CommandIfcToDucts", 0, "--select", "6,7");

            // 304.8 and 609.6 mm round to 300 and 610 mm: the tall duct stands, the flat one lies.
            MatchCollection ducts = Regex.Matches(output, "added (\\d+) Duct \"Rectangular Duct\"");
            Assert.True(ducts.Count == 2, output);
            // Box 6 spans 1 ft in Y and 2 ft in Z. Its width is 304.8 mm, rounded to 300 mm =
            // 0.98425 ft; its height is 609.6 mm, rounded to 610 mm = 2.00131 ft. Box 7 swaps the
            // two, and the test expects the duct made from 6 to be logged first.
            Assert.Contains("changed " + ducts[0].Groups[1].Value + " Width: \"1\" -> \"0.98425196850393692\"", output);
            Assert.Contains("changed " + ducts[0].Groups[1].Value + " Height: \"1\" -> \"2.0013123359580054\"", output);
            Assert.Contains("changed " + ducts[1].Groups[1].Value + " Width: \"1\" -> \"2.0013123359580054\"", output);
            Assert.Contains("changed " + ducts[1].Groups[1].Value + " Height: \"1\" -> \"0.98425196850393692\"", output);
        }

        [Fact]
        public void StructuralOpeningsCutTheLinkedWindowIntoTheStructuralWall()
        {
            // The linked model: a 0.4 ft brick wall hosting a 4 x 5 ft window whose box runs from
            // z 3 to z 8.
            const string arch = @"<Model title=""Arch"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Brick"" category=""OST_Walls""><Layer function=""Finish1"" width=""0.4"" material=""-1""/></Element>
  <Element id=""3"" class=""Family"" name=""Window"" category=""OST_Windows""/>
  <Element id=""4"" class=""FamilySymbol"" name=""1200x1500"" category=""OST_Windows"" family=""3"">
    <Parameter name=""Width"" builtin=""GENERIC_WIDTH"" storage=""Double"">4</Parameter>
    <Parameter name=""Height"" builtin=""GENERIC_HEIGHT"" storage=""Double"">5</Parameter>
  </Element>
  <Element id=""5"" class=""Wall"" name=""Brick"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;30,0,0""/></Element>
  <Element id=""6"" class=""FamilyInstance"" name=""1200x1500"" category=""OST_Windows"" type=""4"" level=""1""><Location point=""10,0,3"" rotation=""0""/>
    <Box min=""8,-0.2,3"" max=""12,0.2,8""/>
    <Parameter name=""Host Id"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">5</Parameter>
    <Parameter name=""Width"" builtin=""GENERIC_WIDTH"" storage=""Double"">4</Parameter>
    <Parameter name=""Height"" builtin=""GENERIC_HEIGHT"" storage=""Double"">5</Parameter>
    <Parameter name=""Window Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">4</Parameter>
    <Parameter name=""Window Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">5</Parameter>
  </Element>
</Model>";
            // A unique temp name keeps runs from sharing a file; the path is written into the link
            // type of the structural model.
            string archFile = Path.Combine(Path.GetTempPath(), "bid-arch-" + Guid.NewGuid().ToString("N") + ".xml");
            // A 0.65 ft structural concrete wall on the same line as the linked wall, the Rect
            // Opening family with 1 ft sizes, and a link instance at the origin that points at the
            // temp file.
            string model = @"<Model title=""Struct"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Concrete"" category=""OST_Walls""><Layer function=""Structure"" width=""0.65"" material=""-1""/></Element>
  <Element id=""3"" class=""Family"" name=""Opening"" category=""OST_Windows""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Rect Opening"" category=""OST_Windows"" family=""3"">
    <Parameter name=""Width"" builtin=""GENERIC_WIDTH"" storage=""Double"">1</Parameter>
    <Parameter name=""Height"" builtin=""GENERIC_HEIGHT"" storage=""Double"">1</Parameter>
    <Parameter name=""Window Width"" builtin=""WINDOW_WIDTH"" storage=""Double"">1</Parameter>
    <Parameter name=""Window Height"" builtin=""WINDOW_HEIGHT"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""5"" class=""Wall"" name=""Concrete"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;30,0,0""/>
    <Parameter name=""Structural"" builtin=""WALL_STRUCTURAL_SIGNIFICANT"" storage=""Integer"">1</Parameter>
  </Element>
  <Element id=""8"" class=""RevitLinkType"" name=""Arch"" category=""OST_RvtLinks"" path=""" + archFile + @"""/>
  <Element id=""9"" class=""RevitLinkInstance"" name=""Arch"" category=""OST_RvtLinks"" type=""8""><Location point=""0,0,0""/></Element>
</Model>";
            // The linked file must exist before the first run, since the link path points at it.
            File.WriteAllText(archFile, arch);
            List<string> rows = new List<string>();
            List<string> groups = new List<string>();
            Exception error = null;
            // Each run notes the rows and the change they are listed under, then processes them all.
            Action<bool> browse = askType => Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    foreach (DataGridViewRow row in grid.Rows)
                        rows.Add(row.Cells["Type"].Value.ToString());
                    // The first child of the first tree node names the change group the rows are
                    // listed under.
                    groups.Add(form.elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0].Text);
                    grid.SelectAll();
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    menu.Show(grid, 1, 1);
                    // The process item is found while the menu is shown and is clicked only after
                    // the menu is closed.
                    ToolStripItem process = menu.Items.Find("menuItemProccessTree", false).Single();
                    menu.Close();
                    // The opening type is asked for: the project's opening family.
                    if (askType)
                        AnswerOpeningType();
                    process.PerformClick();
                }
                catch (Exception e)
                {
                    // The exception is kept rather than thrown, so the OK below still closes the
                    // form and the command ends; the test rethrows it with the output.
                    error = e;
                }
                form.buttonOK.PerformClick();
            });
            try
            {
                // First run: the window has no opening yet, so it is listed under Created, and the
                // type dialog is answered.
                browse(true);
                string savedModel;
                string output = BidHost.RunAndSave(model, "CommandStructuralOpenings", out savedModel, "--select", "9");
                if (error != null) throw new Exception(output, error);

                Match opening = Regex.Match(output, "added (\\d+) FamilyInstance \"1219x1524\"");
                Assert.True(opening.Success, output);
                // The 4 ft wide, 5 ft high window gives an opening as wide and as high (1219 x 1524 mm).
                Assert.Contains("changed " + opening.Groups[1].Value + " Width: \"0\" -> \"3.9993", output);
                Assert.Contains("changed " + opening.Groups[1].Value + " Height: \"0\" -> \"5\"", output);
                // The opening's record is stored in an entity on the project, going from empty to
                // a value.
                Assert.Contains("entity OpeningsProjectInfoDataSchema.OpeningInfoDataField: \"\" -> ", output);

                // The window made 6 ft high in the linked model: the opening takes a new type and its own height
                // (1828 mm), and the next run lists it as unchanged.
                File.WriteAllText(archFile, arch.Replace("\"Double\">5<", "\"Double\">6<").Replace("12,0.2,8", "12,0.2,9"));
                // The replace turns each Double 5 in the linked file into 6 and lifts the box top
                // from z 8 to 9, so the box and the height parameters stay in step. From here on,
                // browse(false) queues no type answer.
                browse(false);
                output = BidHost.RunAndSave(savedModel, "CommandStructuralOpenings", out savedModel, "--select", "9");
                if (error != null) throw new Exception(output, error);
                // 6 ft = 1828.8 mm, rounded to 1828 mm = 5.9974 ft.
                Assert.Contains("changed " + opening.Groups[1].Value + " Height: \"5\" -> \"5.997", output);
                browse(false);
                // Third run: the link is unchanged since the last run, so nothing is saved.
                output = BidHost.Run(savedModel, "CommandStructuralOpenings", 0, "--select", "9");
                if (error != null) throw new Exception(output, error);

                // Each run listed one row: the window, then the opening to resize, then the
                // opening with its new type.
                Assert.Equal(new[] { "1200x1500", "1219x1524", "1219x1828" }, rows);
                Assert.Equal(new[] { "Created", "Change dimension", "None" }, groups);
            }
            finally
            {
                // The temp file is removed even when an assertion fails.
                File.Delete(archFile);
            }
        }

        /// <summary>Answers the opening type asked when the tree is processed: the project's opening family.</summary>
        private static void AnswerOpeningType()
        {
            Dialogs.WhenShown<CategoryBrowserForm>(types =>
            {
                // Flatten lets the family node be found at any depth of the tree. The first image
                // in the list is selected before OK.
                TreeView families = types.Controls.Find("familyTree", true).OfType<TreeView>().First();
                families.SelectedNode = Flatten(families.Nodes).First(n => n.Text == "Rect Opening");
                types.Controls.Find("ListViewImages", true).OfType<ListView>().First().Items[0].Selected = true;
                types.Controls.Find("buttonOK", true).OfType<Button>().First().PerformClick();
            });
        }

        [Fact]
        public void StructuralOpeningsKeepTheRecordsOfBothOpeningsOneLinkedWindowCutsIntoTwoWalls()
        {
            // The same linked window as above, without the Window Width and Window Height
            // parameters.
            const string arch = @"<Model title=""Arch"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Brick"" category=""OST_Walls""><Layer function=""Finish1"" width=""0.4"" material=""-1""/></Element>
  <Element id=""3"" class=""Family"" name=""Window"" category=""OST_Windows""/>
  <Element id=""4"" class=""FamilySymbol"" name=""1200x1500"" category=""OST_Windows"" family=""3"">
    <Parameter name=""Width"" builtin=""GENERIC_WIDTH"" storage=""Double"">4</Parameter>
    <Parameter name=""Height"" builtin=""GENERIC_HEIGHT"" storage=""Double"">5</Parameter>
  </Element>
  <Element id=""5"" class=""Wall"" name=""Brick"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;30,0,0""/></Element>
  <Element id=""6"" class=""FamilyInstance"" name=""1200x1500"" category=""OST_Windows"" type=""4"" level=""1""><Location point=""10,0,3"" rotation=""0""/>
    <Box min=""8,-0.2,3"" max=""12,0.2,8""/>
    <Parameter name=""Host Id"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">5</Parameter>
    <Parameter name=""Width"" builtin=""GENERIC_WIDTH"" storage=""Double"">4</Parameter>
    <Parameter name=""Height"" builtin=""GENERIC_HEIGHT"" storage=""Double"">5</Parameter>
  </Element>
</Model>";
            string archFile = Path.Combine(Path.GetTempPath(), "bid-arch-" + Guid.NewGuid().ToString("N") + ".xml");
            // Two structural walls side by side behind the linked window: it cuts into both.
            string model = @"<Model title=""Struct"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Concrete"" category=""OST_Walls""><Layer function=""Structure"" width=""0.65"" material=""-1""/></Element>
  <Element id=""3"" class=""Family"" name=""Opening"" category=""OST_Windows""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Rect Opening"" category=""OST_Windows"" family=""3"">
    <Parameter name=""Width"" builtin=""GENERIC_WIDTH"" storage=""Double"">1</Parameter>
    <Parameter name=""Height"" builtin=""GENERIC_HEIGHT"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""5"" class=""Wall"" name=""Concrete"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;30,0,0""/>
    <Parameter name=""Structural"" builtin=""WALL_STRUCTURAL_SIGNIFICANT"" storage=""Integer"">1</Parameter>
  </Element>
  <Element id=""7"" class=""Wall"" name=""Concrete"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,-0.9,0;30,-0.9,0""/>
    <Parameter name=""Structural"" builtin=""WALL_STRUCTURAL_SIGNIFICANT"" storage=""Integer"">1</Parameter>
  </Element>
  <Element id=""8"" class=""RevitLinkType"" name=""Arch"" category=""OST_RvtLinks"" path=""" + archFile + @"""/>
  <Element id=""9"" class=""RevitLinkInstance"" name=""Arch"" category=""OST_RvtLinks"" type=""8""><Location point=""0,0,0""/></Element>
</Model>";
            File.WriteAllText(archFile, arch);
            List<string> rows = new List<string>();
            List<string> groups = new List<string>();
            Exception error = null;
            // The first run processes the window's first row, the second only lists the rows, the third processes them all.
            Action<int> browse = process => Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    foreach (DataGridViewRow row in grid.Rows)
                        rows.Add(row.Cells["Type"].Value.ToString());
                    groups.Add(form.elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0].Text);
                    if (process > 0)
                    {
                        // One row of the two (one a wall) is enough: the window's openings are placed in both walls.
                        grid.ClearSelection();
                        for (int i = 0; i < process; i++)
                            grid.Rows[i].Selected = true;
                        ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                        menu.Show(grid, 1, 1);
                        ToolStripItem item = menu.Items.Find("menuItemProccessTree", false).Single();
                        menu.Close();
                        // The type dialog is answered only on the first run, when groups has just
                        // got its first entry.
                        if (groups.Count == 1)
                            AnswerOpeningType();
                        item.PerformClick();
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                form.buttonOK.PerformClick();
            });
            try
            {
                browse(1);
                string savedModel;
                string output = BidHost.RunAndSave(model, "CommandStructuralOpenings", out savedModel, "--select", "9");
                if (error != null) throw new Exception(output, error);
                // Processing one row added two 1219x1524 openings.
                Assert.True(Regex.Matches(output, "added \\d+ FamilyInstance \"1219x1524\"").Count == 2, output);

                // The next run finds both openings recorded and as they should be.
                browse(0);
                output = BidHost.Run(savedModel, "CommandStructuralOpenings", 0, "--select", "9");
                if (error != null) throw new Exception(output, error);

                // Rows from both runs: two window rows first, then two opening rows; the groups
                // are Created, then None.
                Assert.Equal(new[] { "1200x1500", "1200x1500", "1219x1524", "1219x1524" }, rows);
                Assert.Equal(new[] { "Created", "None" }, groups);

                // The window made 6 ft high: each opening takes the new height and stays in its own wall.
                File.WriteAllText(archFile, arch.Replace("\"Double\">5<", "\"Double\">6<").Replace("12,0.2,8", "12,0.2,9"));
                // Both rows are processed after the height change.
                browse(2);
                output = BidHost.Run(savedModel, "CommandStructuralOpenings", 0, "--select", "9");
                if (error != null) throw new Exception(output, error);
                Assert.Equal("Change dimension", groups[2]);
                // Exactly two openings change their type away from the one logged as "11".
                Assert.True(Regex.Matches(output, "changed \\d+ Type: \"11\" -> \"\\d+\"").Count == 2, output);
                // Neither opening moves to the other wall's line. A Location change between y 0
                // and y -0.9, in either direction, fails the test.
                Assert.DoesNotMatch("Location: \"10,0,3\" -> \"10,-0.9,3\"|Location: \"10,-0.9,3\" -> \"10,0,3\"", output);
            }
            finally
            {
                File.Delete(archFile);
            }
        }

        /// <summary>Dialogs.WhenShown, with act run once ready says the form has finished showing (or after 50 tries).</summary>
        private static void WhenShownAndReady<T>(Func<T, bool> ready, Action<T> act) where T : Form
        {
            int tries = 0;
            Action<T> wait = null;
            // Each failed check sleeps 20 ms on the form's thread and posts itself again with
            // BeginInvoke, so the form's own queued messages run between checks. With tries++ <
            // 50, readiness is checked up to 51 times, about 1 s, and act then runs whether or not
            // the form is ready.
            wait = form =>
            {
                if (!ready(form) && tries++ < 50)
                    form.BeginInvoke((Action)(() => { Thread.Sleep(20); wait(form); }));
                else
                    act(form);
            };
            Dialogs.WhenShown(wait);
        }

        /// <summary>Clicks the button of that text on the first message box that shows one.</summary>
        private static void AnswerMessageBox(string button)
        {
            // Only a form whose runtime type name is MessageBoxForm and which has that button
            // matches, so answers queued in order wait for the boxes that carry their buttons.
            Dialogs.WhenShown<Form>(box => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick(),
                f => f.GetType().Name == "MessageBoxForm" && f.Controls.OfType<Button>().Any(b => b.Text == button));
        }

        /// <summary>
        /// Yields lazily and depth-first, each node before its children, so First finds the
        /// earliest match in that order.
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
