/*
 * Tests that run the element browser's context-menu jobs end to end and check the host's change
 * log. Each test builds a model as an XML string, or edits a shared model constant with string
 * Replace. It then registers handlers for the dialogs it expects through Dialogs.WhenShown, and
 * runs a command with BidHost.Run. The output holds lines such as "changed id Param: old -> new",
 * "added" and "deleted", and the asserts search it. RunMenuItem is the common path: its browser
 * handler picks cells, finds the menu item with Find, lets the test register answers for the job's
 * own dialogs, clicks the item and closes the browser.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The element browser's other context-menu jobs: the browser is opened through
    /// CommandElementBrowser, the rows are selected in the grid, the menu item is clicked and the
    /// browser is closed with OK.
    /// </summary>
    public class BrowserMenuJobsTests : OwnSettings
    {
        /// <summary>
        /// Opens the browser on the selection, puts the current cell into column (all rows
        /// selected), opens the grid menu and clicks the item; then answers the job's own dialog
        /// (if any) through answer, and ends the browser with OK.
        /// </summary>
        private static string RunMenuItem(string model, string select, string column, string item, Action answer = null, bool allRows = true, params string[] hostArguments)
        {
            // The short overload always opens CommandElementBrowser. Callers that need the
            // modeless browser or the interference browser use the longer overload with the
            // command name.
            return RunMenuItem("CommandElementBrowser", model, select, column, item, answer, allRows, hostArguments);
        }

        /// <summary>
        /// The same through the browser command named command (the modeless browser ends with its
        /// Cancel button, which it labels OK).
        /// </summary>
        private static string RunMenuItem(string command, string model, string select, string column, string item, Action answer, bool allRows, params string[] hostArguments)
        {
            // An exception inside the browser handler is stored here rather than thrown. The
            // handler can then still close the browser on its last line. The failure is raised
            // after BidHost.Run returns, with the host's output attached.
            Exception error = null;
            // The handler is registered before BidHost.Run starts the command, so it is in place
            // when the browser form appears.
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    // The grid is the browser's own DataGridView. Row 0 is used below, so the
                    // selected model must give the grid at least one row.
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    // With no column given, the first visible cell of row 0 is used. Setting
                    // CurrentCell to a cell in a hidden column makes a WinForms DataGridView
                    // throw.
                    grid.CurrentCell = column != null ? grid.Rows[0].Cells[column] : grid.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                    // With allRows false, SelectAll is skipped and only the selection left by
                    // setting CurrentCell remains. Some jobs still write to every element:
                    // CalculateAreas changes both doors although only door 6 is picked this way.
                    if (allRows) grid.SelectAll();
                    // Under Mono the right-clicked current cell goes into edit, as here.
                    grid.BeginEdit(true);
                    // The menu is shown at a small offset inside the grid, as a right-click would
                    // show it. This lets the Available check below see the items as a user would.
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    menu.Show(grid, 1, 1);
                    // Find searches submenus too. If no item has this name it returns null, and
                    // the next line throws; that exception is stored in error and rethrown after
                    // the run.
                    ToolStripMenuItem menuItem = Find(menu.Items, item);
                    // The item name is the assert message, so a hidden or missing job is named in
                    // the failure.
                    Assert.True(menuItem.Available, item);
                    // The menu is closed before the click, so it does not stay open over the
                    // dialogs the job shows.
                    menu.Close();
                    // answer runs before the click, so the WhenShown handlers it registers for the
                    // job's dialogs exist before the job can show them.
                    if (answer != null) answer();
                    menuItem.PerformClick();
                }
                catch (Exception e)
                {
                    // The stored exception is rethrown after the run. Whether or not an error
                    // occurred, the form is then closed by clicking OK if it is visible, else
                    // Cancel. The modeless browser labels its Cancel button OK.
                    error = e;
                }
                (form.buttonOK.Visible ? form.buttonOK : form.buttonCancel).PerformClick();
            });
            // The selection is passed as a comma-separated list of element ids after "--select",
            // followed by any extra host arguments such as "--save".
            string output = BidHost.Run(model, command, 0, new[] { "--select", select }.Concat(hostArguments).ToArray());
            // The host's output becomes the message and the stored exception becomes the inner
            // exception. A failure therefore shows both what the host logged and where the handler
            // failed.
            if (error != null) throw new Exception(output, error);
            return output;
        }

        /// <summary>
        /// Beam 21 carries Location Mark B1. Slab 22 has Start Location Mark B1 and g = 4.5, so the
        /// slab's g value is expected in the beam's g_max.
        /// </summary>
        [Fact]
        public void DefineConnectionsWritesTheSlabLoadsIntoTheBeamAndOpensTheBrowserAgain()
        {
            // No column is given, so the first visible cell is used. allRows is false, so only
            // beam 21's row is acted on.
            string output = RunMenuItem(Beams, "21", null, "menuItemDefineConnections", () =>
            {
                // The connections dialog is answered with the first entry of cbAccordingTo and its
                // accept button.
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DefineConnections.DefineConnectionsForm>(f =>
                {
                    f.cbAccordingTo.SelectedIndex = 0;
                    ((Button)f.AcceptButton).PerformClick();
                });
                // The browser closes with RefreshData and the command opens it again: OK ends it.
                MODIFY2_TEST first = Application.OpenForms.OfType<MODIFY2_TEST>().Single();
                // The filter skips the browser already open, which is captured as first, so the
                // handler only closes the browser the command opens again. Single requires exactly
                // one browser open when answer runs.
                Dialogs.WhenShown<MODIFY2_TEST>(again => again.buttonOK.PerformClick(), f => f != first);
            }, false);
            // The change must show g_max going from empty to 4.5, the slab's g.
            Assert.True(output.Contains("changed 21 g_max: \"\" -> \"4.5\""), output);
        }

        // A beam and a slab resting on it (its start on the beam), with the loads the slab carries.
        private const string Beams = @"<Model title=""Beams"">
  <Binding name=""g_max"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""g_min"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""q_max"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""q_min"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""q_er_max"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""q_er_min"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""g_fl_max"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""g_fl_min"" type=""Number"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""e_max"" type=""Length"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""e_min"" type=""Length"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""Beam_Slab_Good_Coop"" type=""YesNo"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Binding name=""Start Location Mark"" type=""Text"" kind=""Instance"" categories=""OST_StructuralFraming""/>
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""10"" class=""Family"" name=""Beam"" category=""OST_StructuralFraming""/>
  <Element id=""11"" class=""FamilySymbol"" name=""B 400x600"" category=""OST_StructuralFraming"" family=""10""><Parameter name=""b"" storage=""Double"" type=""Length"">1.312</Parameter></Element>
  <Element id=""12"" class=""Family"" name=""PKE slab"" category=""OST_StructuralFraming""/>
  <Element id=""13"" class=""FamilySymbol"" name=""PKE 200"" category=""OST_StructuralFraming"" family=""12""/>
  <Element id=""21"" class=""FamilyInstance"" name=""B 400x600"" category=""OST_StructuralFraming"" type=""11"" level=""1"">
    <Location curve=""0,0,3;10,0,3""/>
    <Parameter name=""Location Mark"" storage=""String"">B1</Parameter>
  </Element>
  <Element id=""22"" class=""FamilyInstance"" name=""PKE 200"" category=""OST_StructuralFraming"" type=""13"" level=""1"">
    <Location curve=""5,0,3;5,6,3""/>
    <Parameter name=""Start Location Mark"" storage=""String"">B1</Parameter>
    <Parameter name=""g"" storage=""Double"" type=""Number"">4.5</Parameter>
    <Parameter name=""q"" storage=""Double"" type=""Number"">2</Parameter>
    <Parameter name=""q_er"" storage=""Double"" type=""Number"">1</Parameter>
    <Parameter name=""g_fl"" storage=""Double"" type=""Number"">0.5</Parameter>
  </Element>
</Model>";

        /// <summary>Answers the next message box with OK (closes it; with accept, clicks its OK button).</summary>
        private static void CloseMessageBox(bool accept = false)
        {
            // The box is matched by its type name rather than by its type. Without accept the box
            // is closed. With accept its AcceptButton is clicked, which jobs that ask for
            // confirmation need in order to go on.
            Dialogs.WhenShown<Form>(box => { if (accept) box.AcceptButton.PerformClick(); else box.Close(); }, f => f.GetType().Name == "MessageBoxForm");
        }

        /// <summary>
        /// Depth-first search: each menu item is checked by Name before its drop-down items, and
        /// the first match is returned. Entries that are not ToolStripMenuItem, such as separators,
        /// are skipped. The result is null when nothing matches.
        /// </summary>
        private static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem menuItem in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = menuItem.Name == name ? menuItem : Find(menuItem.DropDownItems, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Two walls share the origin: wall 3 runs 10 ft along x and wall 4 runs 10 ft along y.
        /// Both have an empty Mark for the jobs to write into.
        /// </summary>
        private const string Walls = @"<Model title=""Browser"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
  </Element>
  <Element id=""4"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;0,10,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
  </Element>
</Model>";

        /// <summary>
        /// Wall 3, running along x, is expected to get "N", and wall 4, running along y, is
        /// expected to get "W". The Mark column is the current cell.
        /// </summary>
        [Fact]
        public void CalculateOrientationWritesTheCompassDirectionOfEachWall()
        {
            string output = RunMenuItem(Walls, "3,4", "Mark", "menuItemCalculateOrientation");
            Assert.True(output.Contains("changed 3 Mark: \"\" -> \"N\"") && output.Contains("changed 4 Mark: \"\" -> \"W\""), output);
        }

        /// <summary>
        /// Offsets east-west 100 ft, north-south 200 ft; a start on an axis keeps them too.
        /// </summary>
        [Theory]
        [InlineData("3,4,0", "31394;62179")]
        [InlineData("10,0,0", "33528;60960")]
        [InlineData("0,10,0", "30480;64008")]
        public void CalculateCoordinatesWritesTheSharedStartPoint(string start, string coordinates)
        {
            // A ProjectPosition is inserted before the level, and wall 3's start is replaced by
            // start with its end moved to 10,4,0. Wall 4's curve differs, so it is untouched. The
            // expected text is east;north in millimetres, written without decimals. For 3,4,0:
            // east is 100+3 = 103 ft = 31394.4 mm, shown as 31394; north is 200+4 = 204 ft =
            // 62179.2 mm, shown as 62179.
            string output = RunMenuItem(Walls.Replace("<Element id=\"1\"", "<ProjectPosition eastWest=\"100\" northSouth=\"200\" elevation=\"0\" angle=\"0\"/>\n  <Element id=\"1\"").Replace("0,0,0;10,0,0", start + ";10,4,0"), "3", "Mark", "menuItemSharedByStartPoint");
            Assert.True(output.Contains("changed 3 Mark: \"\" -> \"" + coordinates + "\""), output);
        }

        [Fact]
        public void CalculateElevationsWritesTheProjectTop()
        {
            // The Replace adds a Top parameter of 0 to both walls, but only wall 3 is selected.
            // The job's parameter prompt is answered with "Top", and wall 3's Top is expected to
            // go from 0 to 10.
            string output = RunMenuItem(Walls.Replace("<Parameter name=\"Mark\"", "<Parameter name=\"Top\" storage=\"Double\" type=\"Length\">0</Parameter>\n    <Parameter name=\"Mark\""), "3", "Mark", "menuItemCalculateElevationsProjectTop", () => BidHost.PickParameter("Top"));
            Assert.True(output.Contains("changed 3 Top: \"0\" -> \"10\""), output);
        }

        // Grids A and B 10 ft apart and two beams at 3 ft: 5 from A to B, 6 from B along it.
        private const string BeamsAtGrids = @"<Model title=""Beams"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Grid"" name=""A"" category=""OST_Grids""><Location curve=""0,-5,0;0,5,0""/></Element>
  <Element id=""3"" class=""Grid"" name=""B"" category=""OST_Grids""><Location curve=""10,-5,0;10,5,0""/></Element>
  <Element id=""7"" class=""Family"" name=""Beam"" category=""OST_StructuralFraming""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Beam"" category=""OST_StructuralFraming"" family=""7""/>
  <Element id=""5"" class=""FamilyInstance"" name=""Beam"" category=""OST_StructuralFraming"" type=""4"" level=""1"">
    <Location curve=""0,0,3;10,0,3""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
  </Element>
  <Element id=""6"" class=""FamilyInstance"" name=""Beam"" category=""OST_StructuralFraming"" type=""4"" level=""1"">
    <Location curve=""10,0,3;10,8,3""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
  </Element>
</Model>";

        /// <summary>
        /// Beam 5 runs from grid A to grid B and is expected to get "B". Beam 6 lies along grid B
        /// and must get no change line. In the log the Mark's old value shows as a single space.
        /// </summary>
        [Fact]
        public void SetFramingLocationMarkWritesTheGridsAtTheBeamEnds()
        {
            string output = RunMenuItem(BeamsAtGrids, "5,6", "Mark", "menuItemSetFramingLocationMarkEnd");
            // The negative check matches any change of beam 6's Mark from " ", whatever the new
            // value.
            Assert.True(output.Contains("changed 5 Mark: \" \" -> \"B\"") && !output.Contains("changed 6 Mark: \" \" ->"), output);
        }

        [Fact]
        public void SetFramingLocationMarkWritesTheGridAtTheEndOfASlopedBeam()
        {
            // Beam 5 rises from 3 ft at grid A to 5 ft at grid B.
            string output = RunMenuItem(BeamsAtGrids.Replace("0,0,3;10,0,3", "0,0,3;10,0,5"), "5", "Mark", "menuItemSetFramingLocationMarkEnd");
            // A rise from 3 ft to 5 ft along the beam must not stop grid B from being found at its
            // end.
            Assert.True(output.Contains("changed 5 Mark: \" \" -> \"B\""), output);
        }

        [Fact]
        public void CopyHostElementMarkWritesTheWallMarkIntoItsDoors()
        {
            // Door 6 is hosted by wall 3 through HOST_ID_PARAM. The wall's Mark is W1 and the
            // door's is D1.
            const string model = @"<Model title=""Doors"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W1</Parameter>
  </Element>
  <Element id=""4"" class=""Family"" name=""Door"" category=""OST_Doors""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Door"" category=""OST_Doors"" family=""4""/>
  <Element id=""6"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">D1</Parameter>
  </Element>
</Model>";
            // Only the door is selected; the wall's Mark is read through the host link.
            string output = RunMenuItem(model, "6", "Mark", "menuItemCopyHostElementMark");
            // The door's existing Mark D1 is overwritten with W1.
            Assert.True(output.Contains("changed 6 Mark: \"D1\" -> \"W1\""), output);
        }

        [Fact]
        public void DrawAreaBoundariesTurnsDetailLinesIntoAreaBoundaryLines()
        {
            const string model = @"<Model title=""Areas"" activeView=""3"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""AreaScheme"" name=""Gross Building""/>
  <Element id=""3"" class=""ViewPlan"" name=""Area Plan L1"" viewType=""AreaPlan"" level=""1""/>
  <Element id=""4"" class=""DetailCurve"" name=""Lines"" category=""OST_Lines"" ownerView=""3"">
    <Location curve=""0,0,0;10,0,0""/>
  </Element>
</Model>";
            // The job shows a message box, which is closed here so the run can go on.
            string output = RunMenuItem(model, "4", null, "menuItemDrawAreaBoundaries", () => CloseMessageBox());
            // Id 7 is expected for the new boundary line, and the detail line it replaces must be
            // deleted.
            Assert.True(output.Contains("added 7 ModelLine \"Area Boundary\"") && output.Contains("deleted 4"), output);
        }

        [Fact]
        public void DrawAreaBoundariesKeepsAModelLineThatGivesNoBoundaryLine()
        {
            // Two model lines on the area plan's level: 4 flat, 5 rising out of its sketch plane.
            const string model = @"<Model title=""Areas"" activeView=""3"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""AreaScheme"" name=""Gross Building""/>
  <Element id=""3"" class=""ViewPlan"" name=""Area Plan L1"" viewType=""AreaPlan"" level=""1""/>
  <Element id=""4"" class=""ModelLine"" name=""Lines"" category=""OST_Lines"" level=""1""><Location curve=""0,0,0;10,0,0""/></Element>
  <Element id=""5"" class=""ModelLine"" name=""Lines"" category=""OST_Lines"" level=""1""><Location curve=""10,0,0;10,10,3""/></Element>
</Model>";
            string output = RunMenuItem(model, "4,5", null, "menuItemDrawAreaBoundaries", () => CloseMessageBox());
            Assert.True(output.Contains("deleted 4") && !output.Contains("deleted 5"), output);
        }

        /// <summary>
        /// The first case has only zones Z1 (3, space 5) and Z2 (4, space 6). The second adds a
        /// second zone named Z1 (7) holding space 8 on level 2. Moving space 5 out of zone 3 must
        /// not delete zone 7 just because the names match.
        /// </summary>
        [Theory]
        [InlineData("")]
        // Another zone named Z1, on level 2, which stays.
        [InlineData(@"<Element id=""2"" class=""Level"" name=""L2"" category=""OST_Levels""/>
  <Element id=""7"" class=""Mechanical.Zone"" name=""Z1"" category=""OST_HVAC_Zones""><Space id=""8""/></Element>
  <Element id=""8"" class=""Mechanical.Space"" name=""S3"" category=""OST_MEPSpaces"" level=""2""><Location point=""1,1,10""/></Element>")]
        public void SetZoneMovesTheSpacesAndDeletesTheZoneLeftEmpty(string otherZone)
        {
            // otherZone is pasted in before the closing tag; the empty case adds only whitespace.
            string model = @"<Model title=""Zones"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""3"" class=""Mechanical.Zone"" name=""Z1"" category=""OST_HVAC_Zones""><Space id=""5""/></Element>
  <Element id=""4"" class=""Mechanical.Zone"" name=""Z2"" category=""OST_HVAC_Zones""><Space id=""6""/></Element>
  <Element id=""5"" class=""Mechanical.Space"" name=""S1"" category=""OST_MEPSpaces"" level=""1""><Location point=""1,1,0""/></Element>
  <Element id=""6"" class=""Mechanical.Space"" name=""S2"" category=""OST_MEPSpaces"" level=""1""><Location point=""5,1,0""/></Element>
  " + otherZone + @"
</Model>";
            // Space 5 is moved to Z2 through the list selector. "--save" makes the host write the
            // changed model to zones.xml under configHome, so zone membership can be checked in
            // the file.
            string output = RunMenuItem(model, "5", null, "menuItemSetZone", () => Dialogs.WhenShown<FormListSelector>(form =>
            {
                ((ListBox)form.Controls.Find("listBoxItems", true).Single()).SelectedItem = "Z2";
                ((Button)form.AcceptButton).PerformClick();
            }), true, "--save", Path.Combine(configHome, "zones.xml"));
            // The saved file is read after BidHost.Run returns.
            string saved = File.ReadAllText(Path.Combine(configHome, "zones.xml"));
            // Zone 3 is left empty and deleted, while zone 7 stays. In the saved XML, Z2 lists
            // space 6 first and space 5 after it.
            Assert.True(output.Contains("deleted 3") && !output.Contains("deleted 7") && System.Text.RegularExpressions.Regex.IsMatch(saved, "name=\"Z2\"[^>]*>\\s*<Space id=\"6\" />\\s*<Space id=\"5\" />"), output + saved);
        }


        /// <summary>
        /// The wall is 10 ft long and 4 ft high, with one structural layer 1 ft wide. The model's
        /// only generic model type is "std" of family Gravity Center.
        /// </summary>
        [Fact]
        public void InsertGravityPointPlacesTheChosenMarkerAtTheCentre()
        {
            const string model = @"<Model title=""Gravity"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls"">
    <Layer function=""Structure"" width=""1""/>
  </Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">4</Parameter>
  </Element>
  <Element id=""4"" class=""Family"" name=""Gravity Center"" category=""OST_GenericModel""/>
  <Element id=""5"" class=""FamilySymbol"" name=""std"" category=""OST_GenericModel"" family=""4""/>
</Model>";
            // The message box handler is registered first and the category browser handler second;
            // in it the first type in ListViewImages is chosen. The expected location regex
            // accepts 5 and 2, or values just below them such as 4.9999…, so small floating-point
            // error in the centre does not fail the test.
            string output = RunMenuItem(model, "3", null, "menuItemInsertGravityPoint", () =>
            {
                CloseMessageBox();
                Dialogs.WhenShown<CategoryBrowserForm>(form =>
            {
                ListView types = (ListView)form.Controls.Find("ListViewImages", true).Single();
                types.Items[0].Selected = true;
                ((Button)form.AcceptButton).PerformClick();
            });
            });
            // The wall's centre: halfway along its 10 ft and up its 4 ft.
            Assert.True(output.Contains("added 7 FamilyInstance \"std\"") && System.Text.RegularExpressions.Regex.IsMatch(output, "changed 7 Location: .* -> \"(5|4\\.9999+\\d*),0,(2|1\\.9999+\\d*)\""), output);
        }

        /// <summary>
        /// Door 6 is 3 x 7 ft and door 7 is 2 x 5 ft, both hosted by wall 3.
        /// </summary>
        [Fact]
        public void CalculateAreasWritesTheOpeningAreaOfEachDoor()
        {
            const string model = @"<Model title=""Openings"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;20,0,0""/>
  </Element>
  <Element id=""4"" class=""Family"" name=""Door"" category=""OST_Doors""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Door"" category=""OST_Doors"" family=""4""/>
  <Element id=""6"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">3</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">7</Parameter>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
    <Parameter name=""Opening Area"" storage=""Double"" type=""Area"">0</Parameter>
  </Element>
  <Element id=""7"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""15,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">2</Parameter>
    <Parameter name=""Height"" builtin=""FAMILY_HEIGHT_PARAM"" storage=""Double"">5</Parameter>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
    <Parameter name=""Opening Area"" storage=""Double"" type=""Area"">0</Parameter>
  </Element>
</Model>";
            // Only door 6's row is selected (allRows false), and the job's prompt is answered with
            // "Opening Area".
            string output = RunMenuItem(model, "6", "Mark", "menuItemCalculateAreas", () => BidHost.PickParameter("Opening Area"), false);
            // Both doors are expected to change: 3 x 7 = 21 and 2 x 5 = 10, although only door 6
            // was picked.
            Assert.True(output.Contains("changed 6 Opening Area: \"0\" -> \"21\"") && output.Contains("changed 7 Opening Area: \"0\" -> \"10\""), output);
        }

        [Fact]
        public void CreateParametersAddsTheFileColumnsAndWritesTheChosenRow()
        {
            // A data file for walls (category and parameter group from its name), one text column.
            Directory.CreateDirectory(configHome);
            // The file name holds the category and parameter group between dots. Each header cell
            // is a name and a type separated by "##".
            string file = Path.Combine(configHome, "Fire.PG_TEXT.OST_Walls.csv");
            // Two data rows follow the header: A gives EI 30 and B gives EI 60.
            File.WriteAllText(file, "Type##Text,Fire Rating##Text\nA,EI 30\nB,EI 60\n");
            Exception error = null;
            Dialogs.WhenShown<GeneralParameterCreatorForm>(form =>
            {
                try
                {
                    // The form is driven directly here rather than through RunMenuItem, with its
                    // own error capture and its own close.
                    form.dataReader.OpenFileFromString(file);
                    DataGridView rows = form.dataReader.bidBrowser.dataGridView;
                    rows.ClearSelection();
                    // Rows[1] is chosen so that "EI 60" is expected in the assert.
                    rows.Rows[1].Selected = true;
                    // The create button shows a message box, so its handler must be registered
                    // before the click.
                    CloseMessageBox();
                    ((Button)form.Controls.Find("buttonCreateProjectParameters", true).Single()).PerformClick();
                }
                catch (Exception e)
                {
                    error = e;
                }
                ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
            });
            // Only wall 3 is selected, so wall 4 must get no Fire Rating change. error is checked
            // in the assert instead of being rethrown.
            string output = BidHost.Run(Walls, "CommandCreateParameters", 0, "--select", "3");
            Assert.True(error == null && output.Contains("changed 3 Fire Rating: \"\" -> \"EI 60\"") && !output.Contains("changed 4 Fire Rating"), output + error);
        }

        [Fact]
        public void CreateParametersSavesTheFileInTheUnitsOfItsHeader()
        {
            // A width column in metres; the model shows lengths in millimetres.
            Directory.CreateDirectory(configHome);
            string file = Path.Combine(configHome, "Sizes.PG_TEXT.OST_Walls.csv");
            // The third header part gives the column's unit: metres, with 0.3 as the value.
            File.WriteAllText(file, "Type##Text,Width##Length##METERS\nA,0.3\n");
            Exception error = null;
            Dialogs.WhenShown<GeneralParameterCreatorForm>(form =>
            {
                try
                {
                    form.dataReader.OpenFileFromString(file);
                    // Saving is run straight after opening, so the saved file should match what
                    // was read.
                    form.dataReader.menuItemSave.PerformClick();
                }
                catch (Exception e)
                {
                    error = e;
                }
                ((Button)form.Controls.Find("buttonCancel", true).Single()).PerformClick();
            });
            // The run's output is used only in the failure message.
            string output = BidHost.Run(Walls, "CommandCreateParameters", 0, "--select", "3");
            string saved = File.ReadAllText(file);
            // The saved file must still hold "A,0.3", in the unit of its header and not in the
            // model's millimetres. Lines are trimmed so a carriage return does not break the
            // match.
            Assert.True(error == null && saved.Split('\n').Select(l => l.Trim()).Contains("A,0.3"), output + saved + error);
        }

        // A sprinkler in a space with a pipe running through it: the interference check lists both.
        private const string Clash = @"<Model title=""Clash"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Plumbing.PipeType"" name=""Standard"" category=""OST_PipeCurves""/>
  <Element id=""5"" class=""Family"" name=""Pendent"" category=""OST_Sprinklers""/>
  <Element id=""6"" class=""FamilySymbol"" name=""K80"" category=""OST_Sprinklers"" family=""5""/>
  <Element id=""10"" class=""Mechanical.Space"" name=""Office"" category=""OST_MEPSpaces"" level=""1"">
    <Location point=""10,10,0""/>
    <Boundary><Segment curve=""0,0,0;20,0,0""/><Segment curve=""20,0,0;20,20,0""/><Segment curve=""20,20,0;0,20,0""/><Segment curve=""0,20,0;0,0,0""/></Boundary>
  </Element>
  <Element id=""20"" class=""FamilyInstance"" name=""K80"" category=""OST_Sprinklers"" type=""6"" level=""1"">
    <Location point=""10,10,8""/>
    <Box min=""9.8,9.8,7.8"" max=""10.2,10.2,8.2""/>
  </Element>
  <Element id=""30"" class=""Plumbing.Pipe"" name=""Standard"" category=""OST_PipeCurves"" type=""2"" level=""1"">
    <Location curve=""0,10,8;20,10,8""/>
    <Parameter name=""Diameter"" builtin=""RBS_PIPE_DIAMETER_PARAM"" storage=""Double"">0.2</Parameter>
  </Element>
</Model>";

        /// <summary>
        /// The answer picks the "EN 12845" folder in the folder list and then the OH1 row in the
        /// wizard. The sprinkler must get both Hazard Class and the Design Density 5 that comes
        /// with that row.
        /// </summary>
        [Fact]
        public void InterferenceBrowserCreateParametersWritesTheStandardsRowIntoTheSprinkler()
        {
            // The library's standard folder and, in its sprinkler data file, the OH1 row.
            string output = RunMenuItem("CommandInterferenceCheck", Clash, "20", null, "menuItemShowGeneralParameterCreationForm", () =>
            {
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Common.Forms.FormShowData>(folders =>
                {
                    folders.dataGrid.ClearSelection();
                    // Single throws unless exactly one folder row has this name.
                    folders.dataGrid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Directories"].Value == "EN 12845").Selected = true;
                    folders.buttonOK.PerformClick();
                });
                Dialogs.WhenShown<GeneralParameterCreatorFormWithWizzard>(form =>
                {
                    DataGridView rows = form.dataReader.bidBrowser.dataGridView;
                    rows.ClearSelection();
                    // The row is looked up by its Hazard Class value, not by its position.
                    rows.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Hazard Class"].Value == "OH1").Selected = true;
                    ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
                });
            }, false);
            Assert.True(output.Contains("changed 20 Hazard Class: \"\" -> \"OH1\"") && output.Contains("changed 20 Design Density: \"\" -> \"5\""), output);
        }

        /// <summary>
        /// The test reads the interference browser's tree directly, without a menu item, and closes
        /// the browser with Cancel.
        /// </summary>
        [Fact]
        public void InterferenceCheckAlsoChecksThePipesOfTheSprinklersSystem()
        {
            // The Clash model's sprinkler and pipe (30) in one fire protection system, and a cold
            // water pipe (40) crossing pipe 30 far from the sprinkler: the window lists that clash too.
            const string wet = "\n    <Parameter name=\"System Classification\" builtin=\"RBS_SYSTEM_CLASSIFICATION_PARAM\" storage=\"String\">Fire Protection Wet</Parameter>";
            // The first Replace gives the sprinkler the wet system parameter and the second gives
            // it to pipe 30; each text appears only once in Clash. Pipe 40 is appended after those
            // Replaces, so it keeps Domestic Cold Water.
            string model = Clash.Replace("\"10,10,8\"/>", "\"10,10,8\"/>" + wet).Replace(">0.2</Parameter>", ">0.2</Parameter>" + wet).Replace("</Model>",
                @"<Element id=""40"" class=""Plumbing.Pipe"" name=""Standard"" category=""OST_PipeCurves"" type=""2"" level=""1"">
    <Location curve=""3,0,8;3,20,8""/>
    <Parameter name=""Diameter"" builtin=""RBS_PIPE_DIAMETER_PARAM"" storage=""Double"">0.2</Parameter>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String"">Domestic Cold Water</Parameter>
  </Element>
</Model>");
            // The node texts are collected inside the handler while the form is open, for the
            // assert after the run.
            string[] nodes = null;
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                // texts is declared null before it is set so the lambda can call itself. It
                // flattens each node's text and then its children's texts, depth first.
                Func<TreeNodeCollection, string[]> texts = null;
                texts = c => c.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(texts(n.Nodes))).ToArray();
                nodes = texts(form.elementBrowser.bidBrowser.treeView.Nodes);
                form.buttonCancel.PerformClick();
            });
            // The run's output is not used; the tree texts are what the test checks.
            BidHost.Run(model, "CommandInterferenceCheck", 0, "--select", "20");
            // Pipe 40 appears only by way of pipe 30, which shares the sprinkler's system.
            Assert.True(nodes.Contains("PipeType : Standard;  ID : 40"), string.Join("\n", nodes));
        }

        // A room (10) of 10 x 10 ft with two walls (3 and 4) on two of its sides.
        private const string OfficeRoom = @"<Model title=""Rooms"">
  <VolumeCalculation roomAreaBoundaryLocation=""Center""/>
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels"">
    <Parameter name=""Elevation"" builtin=""LEVEL_ELEV"" storage=""Double"">0</Parameter>
  </Element>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Base Offset"" builtin=""WALL_BASE_OFFSET"" storage=""Double"">0</Parameter>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">10</Parameter>
  </Element>
  <Element id=""4"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""10,10,0;0,10,0""/>
    <Parameter name=""Base Offset"" builtin=""WALL_BASE_OFFSET"" storage=""Double"">0</Parameter>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">10</Parameter>
  </Element>
  <Element id=""10"" class=""Architecture.Room"" name=""Office"" category=""OST_Rooms"" level=""1"">
    <Location point=""5,5,0""/>
    <Parameter name=""Name"" builtin=""ROOM_NAME"" storage=""String"">Office</Parameter>
    <Boundary>
      <Segment curve=""0,0,0;10,0,0"" element=""3""/><Segment curve=""10,0,0;10,10,0""/>
      <Segment curve=""10,10,0;0,10,0"" element=""4""/><Segment curve=""0,10,0;0,0,0""/>
    </Boundary>
  </Element>
</Model>";

        /// <summary>Shows the room data of room 10 without walls and gives the wall segments' rows (wall, length, area).</summary>
        private static string RoomDataSegments(string model, out string output)
        {
            // rows stays null if the room data form is never shown, and the caller's comparison
            // then fails.
            string rows = null;
            // The room is selected and the room data job without walls is run. Its form is read
            // and closed inside the answer.
            output = RunMenuItem(model, "10", null, "menuItemShowRoomDataLessWall", () => Dialogs.WhenShown<FormShowRoomsData>(form =>
            {
                // Each row becomes WallId|Length|AreaBrutto, and rows are joined by newlines.
                // Cells are found by DataPropertyName, so column order and header text do not
                // matter. Invariant culture keeps a point as the decimal separator under any
                // locale.
                DataGridView segments = (DataGridView)form.Controls.Find("dataGridViewSegments", true).Single();
                rows = string.Join("\n", segments.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", new[] { "WallId", "Length", "AreaBrutto" }.Select(c => Convert.ToString(r.Cells.Cast<DataGridViewCell>().Single(x => x.OwningColumn.DataPropertyName == c).Value, System.Globalization.CultureInfo.InvariantCulture)))));
                // Closing the form here lets the job go on; RunMenuItem then closes the browser.
                form.Close();
            }));
            // The out parameter gives the host's output for the assert messages.
            return rows;
        }

        [Fact]
        public void ShowRoomDataListsTheWallSegmentsOfTheRoom()
        {
            string output;
            // The default OfficeRoom has its room at 5,5 and walls on the sides at y = 0 and y =
            // 10.
            string rows = RoomDataSegments(OfficeRoom, out output);
            // 10 ft walls, 10 ft high: 3048 mm long, 100 sq ft (9.290304 m2) each; the unbounded segments give no rows.
            Assert.True(rows == "3|3048|9.290304\n4|3048|9.290304", output + rows);
        }

        /// <summary>
        /// The expected rows are those of the plain test. The shift and the locale must change
        /// neither the lengths nor the decimals.
        /// </summary>
        [Fact]
        public void ShowRoomDataListsTheWallSegmentsUnderACommaDecimalLocale()
        {
            // The room moved by half a foot in x, so the segments without a wall start at x = 0.5 and
            // 10.5, run by a user whose locale writes decimals with a comma.
            string model = System.Text.RegularExpressions.Regex.Replace(OfficeRoom, @"(?<=[""; ])(\d+)(?=,\d+,0)", m => m.Value + ".5");
            // The current thread culture is saved before de-DE is set, so the finally block can
            // restore it.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            string output;
            string rows;
            try
            {
                // The regex adds ".5" to each x coordinate, one that follows a quote, semicolon or
                // space and is followed by ",digits,0". For example "0,0,0;10,0,0" becomes
                // "0.5,0,0;10.5,0,0". Wall lengths stay 10 ft.
                rows = RoomDataSegments(model, out output);
            }
            finally
            {
                // The culture is restored even when the run throws, so later tests on this thread
                // use the culture they started with.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.True(rows == "3|3048|9.290304\n4|3048|9.290304", output + rows);
        }

        [Fact]
        public void CopyValueWritesTheChosenColumnIntoTheTags()
        {
            // Each tag has a Mark and a text Level parameter.
            const string model = @"<Model title=""Tags"">
  <Element id=""20"" class=""MarkedTag"" name=""Tag"" category=""OST_GenericModel"">
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">D1</Parameter>
    <Parameter name=""Level"" storage=""String"">L1</Parameter>
  </Element>
  <Element id=""21"" class=""MarkedTag"" name=""Tag"" category=""OST_GenericModel"">
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">D2</Parameter>
    <Parameter name=""Level"" storage=""String"">L2</Parameter>
  </Element>
</Model>";
            // Both tags are selected and the Mark column is current. The job's prompt is answered
            // with "Level", whose value is copied into Mark.
            string output = RunMenuItem(model, "20,21", "Mark", "menuItemCopyValue", () => BidHost.PickParameter("Level"));
            Assert.True(output.Contains("changed 20 Mark: \"D1\" -> \"L1\"") && output.Contains("changed 21 Mark: \"D2\" -> \"L2\""), output);
        }

        // A room, for the classification tools of the browsers that offer them on rooms.
        private const string Room = @"<Model title=""Rooms"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""10"" class=""Architecture.Room"" name=""Office"" category=""OST_Rooms"" level=""1"">
    <Location point=""5,5,0""/>
  </Element>
</Model>";

        /// <summary>
        /// The modeless browser is used. The job creates its parameters, including the level-1
        /// name, before the code is written.
        /// </summary>
        [Fact]
        public void UniformatClassificationCreatesTheLevelParametersAndWritesTheChosenCode()
        {
            string output = RunMenuItem("CommandElementBrowserModeless", Room, "10", null, "menuItemUniformatClassification", () => ChooseUniformatCode("A1010"), true);
            Assert.True(output.Contains("changed 10 Uniformat Level 1: \"\" -> \"A - Substructure\"") && output.Contains("changed 10 Uniformat Code: \"\" -> \"A1010\""), output);
        }

        /// <summary>
        /// Answers the Uniformat dialog with the row of code, once its tree and rows are filled
        /// (closing it when they stay empty), and confirms the parameters the job creates.
        /// </summary>
        private static void ChooseUniformatCode(string code)
        {
            // The parameter creation message is answered with accept, before the classification
            // dialog is handled.
            CloseMessageBox(true);
            Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms.UniformatClassificationForm>(form =>
            {
                // The tree and its rows are filled once the dialog has shown.
                int tries = 0;
                // pick is declared null first so it can queue itself again through BeginInvoke.
                Action pick = null;
                pick = () =>
                {
                    DataGridView codes = (DataGridView)form.Controls.Find("dataGridView", true).First();
                    // An empty grid means the form has not filled it yet.
                    if (codes.Rows.Count == 0)
                    {
                        System.Threading.Thread.Sleep(50);
                        // Each try sleeps 50 ms and queues pick again on the form's message loop,
                        // so the form's own queued work can run between tries. After 100 tries, at
                        // least 5 s of sleep, the form is closed instead and the test fails on its
                        // assert.
                        if (++tries < 100) form.BeginInvoke(pick); else form.Close();
                        return;
                    }
                    codes.ClearSelection();
                    // First takes the first row with the wanted code and throws if none has it.
                    codes.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Uniformat Code"].Value == code).Selected = true;
                    ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
                };
                // The first try runs straight away inside the handler.
                pick();
            });
        }

        [Fact]
        public void InterferenceBrowserUniformatClassificationWritesTheChosenCode()
        {
            // The codes the browser's grid shows when it is closed: the written one on every row.
            string[] shown = null;
            // The interference browser shows both the sprinkler (20) and the pipe (30) in its
            // grid. allRows true selects both, so both are expected to get the code.
            string output = RunMenuItem("CommandInterferenceCheck", Clash, "20", null, "menuItemUniformatClassification", () =>
            {
                ChooseUniformatCode("A1010");
                // answer runs inside the browser handler, so exactly one browser is open here.
                DataGridView grid = Application.OpenForms.OfType<MODIFY2_TEST>().Single().elementBrowser.bidBrowser.dataGridView;
                // The grid is read when the form closes, after RunMenuItem's final button click,
                // so shown holds the codes the grid ends with.
                grid.FindForm().FormClosing += (s, e) => shown = grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["Uniformat Code"].Value)).ToArray();
            }, true);
            Assert.True(output.Contains("changed 20 Uniformat Code: \"\" -> \"A1010\"") && output.Contains("changed 30 Uniformat Code: \"\" -> \"A1010\""), output);
            // Both rows of the grid must show the code after the job, not only the model.
            Assert.Equal(new[] { "A1010", "A1010" }, shown);
        }

        [Fact]
        public void CCSClassificationCreatesItsParametersAndWritesTheChosenSpaceFunction()
        {
            // The library's space functions give "AB" (Bedroom).
            string output = RunMenuItem("CommandElementBrowserModeless", Room, "10", null, "menuItemCCSSpaceFunctionClassification", () =>
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms.FormCCSSpaceFunctionClassification>(form =>
                {
                    // The dialog's grid is taken without waiting, so its rows must be present when
                    // the handler runs.
                    DataGridView functions = (DataGridView)form.Controls.Find("dataGridView", true).First();
                    functions.ClearSelection();
                    functions.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["CCSSpaceClassCode"].Value == "AB").Selected = true;
                    // The message box handler is registered before OK, whose click confirms the
                    // parameters the job creates.
                    CloseMessageBox(true);
                    ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
                }), true);
            // The code and the description from the same row must both be written.
            Assert.True(output.Contains("changed 10 CCSSpaceClassCode: \"\" -> \"AB\"") && output.Contains("changed 10 CCSSpaceClassDescription: \"\" -> \"Bedroom\""), output);
        }

        [Fact]
        public void UniformatClassificationNamesTheCategoryOfALaterLevelOneCode()
        {
            // The library's Uniformat file, with a second level-1 code for rooms (-2000160): with a
            // room selected, the dialog narrows to that code and shows the category's name.
            string file = Path.Combine(Path.GetDirectoryName(typeof(MODIFY2_TEST).Assembly.Location), "UniformatClassifications.txt");
            // The shipped file is kept as bytes so it can be put back exactly.
            byte[] shipped = File.ReadAllBytes(file);
            // Each line is tab-separated: code, name, level and an optional category id. Only B
            // has a category id.
            File.WriteAllText(file, "A\tSubstructure\t1\t\nA10\tFoundations\t2\t\nB\tShell\t1\t-2000160\n");
            string[] shown = null;
            try
            {
                // The second handler argument limits it to a Uniformat dialog whose grid already
                // has rows. It then reads each row as code and category and closes with Cancel.
                // The output is not used.
                RunMenuItem("CommandElementBrowserModeless", Room, "10", null, "menuItemUniformatClassification", () =>
                    Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms.UniformatClassificationForm>(form =>
                    {
                        DataGridView codes = (DataGridView)form.Controls.Find("dataGridView", true).First();
                        shown = codes.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Uniformat Code"].Value + " " + r.Cells["Category"].Value).ToArray();
                        ((Button)form.Controls.Find("buttonCancel", true).Single()).PerformClick();
                    }, form => ((DataGridView)form.Controls.Find("dataGridView", true).First()).Rows.Count > 0), true);
            }
            finally
            {
                // The shipped file is restored even if the run throws, so later tests read the
                // library's own codes.
                File.WriteAllBytes(file, shipped);
            }
            // With a room selected, the grid must list only B, and its category shown as Rooms.
            Assert.Equal(new[] { "B Rooms" }, shown);
        }
    }
}
