/*
 * Drives the element browser end to end. Each test hands a model written as XML to BidHost.Run
 * with a preselection. A callback registered with Dialogs.WhenShown then works the browser's grid,
 * context menu or buttons once the form appears, and finally presses OK so the run can finish.
 * RunMenuItem builds on RunBrowser for the context-menu jobs, and each job's own dialog is
 * answered by a further WhenShown handler that must be registered before the click that opens it.
 * Results are read back from the host's text output, or for the wall joins from the model the host
 * saves.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The element browser (modal and modeless), its Draw Table button and the first context-menu
    /// jobs: the browser is opened through its command, the rows are selected in the grid, the
    /// menu item is clicked, the job's own dialog is answered and the browser is closed with OK.
    /// </summary>
    public class BrowserJobsTests : OwnSettings
    {
        /// <summary>
        /// Two 10 ft walls start at the origin, wall 3 along x and wall 4 along y, so they meet at
        /// their start points. With --select "3,4", the tests expect row 0 to hold wall 3 (W1) and
        /// row 1 to hold wall 4 (W2).
        /// </summary>
        private const string Walls = @"<Model title=""Browser"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W1</Parameter>
  </Element>
  <Element id=""4"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;0,10,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W2</Parameter>
  </Element>
</Model>";

        /// <summary>
        /// Opens the browser through command on the selection; once it shows, act works on it (on
        /// the form's thread) and then OK ends it (the modeless browser's OK is its Cancel button,
        /// relabelled).
        /// </summary>
        private static string RunBrowser(string model, string command, string select, Action<MODIFY2_TEST> act, params string[] hostArguments)
        {
            // Holds a failure from act, because an exception thrown inside the form callback would
            // otherwise skip the closing click below; it is rethrown once the host has returned.
            Exception error = null;
            // Registered before BidHost.Run, so the handler is already in place when the command
            // opens the browser.
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    act(form);
                }
                catch (Exception e)
                {
                    error = e;
                }
                (form.buttonOK.Visible ? form.buttonOK : form.buttonCancel).PerformClick();
            });
            // The selection goes in as --select, ahead of any extra host arguments such as --save
            // or --pick from the wall-join theory. The call returns the host's text output, which
            // callers search for their expected lines.
            string output = BidHost.Run(model, command, 0, new[] { "--select", select }.Concat(hostArguments).ToArray());
            // The failure from act stays as the inner exception while the host output becomes the
            // message, so a failed assertion inside the form still shows what the host printed.
            if (error != null) throw new Exception(output, error);
            return output;
        }

        /// <summary>
        /// Puts the current cell into column (all rows selected), opens the grid menu and clicks
        /// the item, which must be shown (with columnOnly, only that column's cells stay selected);
        /// answer (if any) is set to answer the job's own dialog. Items joined by '+' are clicked
        /// one after the other, each from the menu opened again.
        /// </summary>
        private static string RunMenuItem(string model, string select, string column, string item, Action answer = null, bool columnOnly = false, params string[] hostArguments)
        {
            return RunBrowser(model, "CommandElementBrowser", select, form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                // Row 0 must exist and have a column of that name, or the indexer throws before
                // any menu is opened.
                grid.CurrentCell = grid.Rows[0].Cells[column];
                grid.SelectAll();
                // With columnOnly, every selected cell outside column is deselected after
                // SelectAll, leaving one selected cell per row, all in that column.
                if (columnOnly)
                    foreach (DataGridViewCell cell in grid.SelectedCells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Name != column).ToList())
                        cell.Selected = false;
                ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                foreach (string name in item.Split('+'))
                {
                    // Each item of the chain opens the menu afresh at a fixed point inside the
                    // grid. The menu is closed again before the click, so the item runs with no
                    // dropdown on screen; for "A+B" the menu is shown and closed twice.
                    menu.Show(grid, 1, 1);
                    ToolStripMenuItem menuItem = Find(menu.Items, name);
                    // Find returns null for an unknown name, which makes this line throw a
                    // NullReferenceException instead of failing the assertion; otherwise the item
                    // name is the assertion message.
                    Assert.True(menuItem.Available, name);
                    menu.Close();
                    // answer runs at most once, just before the first click, because it is cleared
                    // after use. In the gap row of the wall-join theory it is registered ahead of
                    // the first of three chained items.
                    if (answer != null) answer();
                    answer = null;
                    menuItem.PerformClick();
                }
            }, hostArguments);
        }

        /// <summary>The menu item of that name, in the menu or its submenus.</summary>
        private static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
        {
            // Depth-first search in menu order: each item is matched by Name before its own
            // dropdown is searched, and the first match wins. Entries that are not a
            // ToolStripMenuItem, such as separators, are skipped.
            foreach (ToolStripMenuItem menuItem in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = menuItem.Name == name ? menuItem : Find(menuItem.DropDownItems, name);
                if (found != null) return found;
            }
            // Reached only when no item at any depth has that name.
            return null;
        }

        /// <summary>
        /// Dialogs.WhenShown for a form class the tests can't name (internal): found by its class name.
        /// </summary>
        private static void WhenShown(string formClass, Action<Form> act)
        {
            // Matches on the short type name alone, so a form whose class is called formClass is
            // picked up whatever its namespace.
            Dialogs.WhenShown(act, f => f.GetType().Name == formClass);
        }

        private static void SetCell(MODIFY2_TEST form, int row, string column, object value)
        {
            // Writes straight into the cell; the tests then expect the host to report the change
            // after the browser closes with OK.
            form.elementBrowser.bidBrowser.dataGridView.Rows[row].Cells[column].Value = value;
        }

        [Fact]
        public void BrowserWritesAnEditedValueToTheModel()
        {
            // Row 0 holds wall 3, so its Mark goes from W1 to X9, and the expected line quotes
            // both the old and the new value.
            string output = RunBrowser(Walls, "CommandElementBrowser", "3,4", form => SetCell(form, 0, "Mark", "X9"));
            Assert.True(output.Contains("changed 3 Mark: \"W1\" -> \"X9\""), output);
        }

        [Fact]
        public void BrowserDeletesTheElementOfARowSelectedAfterSorting()
        {
            string marks = null;
            string output = RunBrowser(Walls, "CommandElementBrowser", "3,4", form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                grid.CurrentCell = grid.Rows[0].Cells["Mark"];
                ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                menu.Show(grid, 1, 1);
                ToolStripMenuItem item = Find(menu.Items, "menuItemSort");
                Assert.True(item.Available);
                menu.Close();
                // Registered before the sort item is clicked, so the filter dialog that opens
                // inside that click is answered by checking the Mark field and pressing its OK.
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Forms.FormConfgirueFilter>(filter =>
                {
                    ListView fields = (ListView)filter.Controls.Find("listViewFields", true).Single();
                    fields.Items["Mark"].Checked = true;
                    ((Button)filter.Controls.Find("buttonOK", true).Single()).PerformClick();
                });
                item.PerformClick();
                // The assertions below expect row 1 to hold W2 (wall 4) after the sort. Selecting
                // that row alone points the deletion at element 4, leaving only W1 in the grid.
                grid.ClearSelection();
                grid.Rows[1].Selected = true;
                menu.Show(grid, 1, 1);
                item = Find(menu.Items, "menuItemDeleteRows");
                Assert.True(item.Available);
                menu.Close();
                item.PerformClick();
                // Read inside the callback, after the deletion and before the closing OK.
                marks = string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Mark"].Value));
            });
            // Either line ending is accepted. Requiring one right after the id keeps "deleted 4"
            // from matching a longer id such as 40.
            Assert.True(output.Contains("deleted 4\n") || output.Contains("deleted 4\r"), output);
            Assert.Equal("W1", marks);
        }

        [Fact]
        public void SelectColumnSelectsTheColumnOfACellBelowTheFirstRow()
        {
            string selected = null;
            RunBrowser(Walls, "CommandElementBrowser", "3,4", form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                grid.CurrentCell = grid.Rows[1].Cells["Mark"];
                ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                menu.Show(grid, 1, 1);
                ToolStripMenuItem item = Find(menu.Items, "menuItemSelectColumn");
                // Enabled is checked as well as Available, so a greyed-out item fails here.
                Assert.True(item.Available && item.Enabled);
                menu.Close();
                item.PerformClick();
                // The values are sorted before joining, so the result does not depend on the order
                // of SelectedCells.
                selected = string.Join(",", grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.Value).OrderBy(v => v));
            });
            Assert.Equal("W1,W2", selected);
        }

        [Fact]
        public void ModelessBrowserShowsTheElementsSelectedInTheModel()
        {
            string marks = null;
            // The modeless command opens the same form type, so the same grid and menu fields are
            // used.
            RunBrowser(Walls, "CommandElementBrowserModeless", "3,4", form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                grid.CurrentCell = grid.Rows[0].Cells["Mark"];
                ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                menu.Show(grid, 1, 1);
                // The string indexer of Items looks only at the menu's own level, unlike Find, so
                // this item must sit directly in the menu.
                ToolStripItem item = menu.Items["menuItemFilterSelectedElemnts"];
                Assert.True(item.Available);
                menu.Close();
                // The user selects wall 4 in the model, then asks the browser for the selection.
                form.elementBrowser.commandData.Application.ActiveUIDocument.Selection.SetElementIds(new[] { new Autodesk.Revit.DB.ElementId(4) });
                item.PerformClick();
                // Only W2 left means the grid was narrowed to the selection set just before the
                // click, not to the preselection 3,4.
                marks = string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Mark"].Value));
            });
            Assert.Equal("W2", marks);
        }

        [Fact]
        public void ModelessBrowserWritesAnEditedValueToTheModel()
        {
            // Row 1 holds wall 4, so the edit is reported on element 4 as W2 to X8.
            string output = RunBrowser(Walls, "CommandElementBrowserModeless", "3,4", form => SetCell(form, 1, "Mark", "X8"));
            Assert.True(output.Contains("changed 4 Mark: \"W2\" -> \"X8\""), output);
        }
    
        /// <summary>Answers the wall joins settings with a gap of gapMillimetres, both ends shortened.</summary>
        private static void AnswerWallJoinsSettings(string gapMillimetres)
        {
            Dialogs.WhenShown<FormGetValueComboBoxEPP>(form =>
            {
                form.tbValue.Text = gapMillimetres;
                form.comboBoxValues.SelectedIndex = 2;
                ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
            });
        }

        /// <summary>
        /// The wall-join items on walls 3 and 4, which meet at their starts (walls 1 ft thick);
        /// picks answer the clicks on a wall end. Checks the joins at wall 3's ends and, where
        /// given, both walls' locations: one wall is cut back to the other's face (less the gap)
        /// and the other runs across it, so the corner stays closed.
        /// </summary>
        [Theory]
        [InlineData("menuItemDisallowWallJoinsAtEnd", "", null, null, "false", "false", null, null)]
        [InlineData("menuItemAllowWallJoinsAtEnd", "join0=\"false\" join1=\"false\"", null, null, null, null, null, null)]
        [InlineData("menuItemDisallowWallJoinsAtEndOnlyIntersections", "", null, null, "false", null, "0.5,0,0;10,0,0", "0,-0.5,0;0,10,0")]
        [InlineData("menuItemWallJoinsShorten", "", "3@0.1,0,0", null, "false", null, "0.5,0,0;10,0,0", "0,-0.5,0;0,10,0")]
        [InlineData("menuItemWallJoinsLengthen", "", "3@0.1,0,0", null, "false", null, "-0.5,0,0;10,0,0", "0,0.5,0;0,10,0")]
        [InlineData("menuItemDisallowWallJoinsAtEndOnlyIntersections+menuItemWallJoinsReverse", "", "3@0.1,0,0", null, "false", null, "-0.5,0,0;10.0001,0,0", "0,0.5,0;0,10,0")]
        // Restoring puts the ends back, then moves each wall on by 0.0001 ft for the host to join it again.
        [InlineData("menuItemDisallowWallJoinsAtEndOnlyIntersections+menuItemWallJoinsRestore", "", null, null, null, null, "0,0,0;10.0001,0,0", "0,0.0001,0;0,10.0001,0")]
        [InlineData("menuItemDisallowWallJoinsAtEndOnlyIntersections+menuItemWallJoinsConfiguration+menuItemWallJoinsGapFromSettings", "", null, "100", "false", null, "0.82808398950131235,0,0;10,0,0", "0,-0.5,0;0,10,0")]
        public void WallJoinsAtBothEndsAreAllowedOrDisallowed(string item, string before, string pick, string gap, string join0, string join1, string location3, string location4)
        {
            // The first replace adds the before attributes to both walls, which are the only
            // elements ending in level="1">. The second turns the self-closed wall type into one
            // with a single 1 ft Structure layer, giving both walls a half thickness of 0.5 ft.
            string model = Walls.Replace("level=\"1\">", "level=\"1\" " + before + ">")
                .Replace("category=\"OST_Walls\"/>", "category=\"OST_Walls\"><Layer function=\"Structure\" width=\"1\"/></Element>");
            // The host saves the model to this file through --save, and the joins and locations
            // are read back from it. The folder is created first.
            string saved = Path.Combine(configHome, "saved.xml");
            Directory.CreateDirectory(configHome);
            // No dialog handler is registered when gap is null, and --pick is added only for the
            // rows that give one.
            string output = RunMenuItem(model, "3,4", "Mark", item, gap == null ? (Action)null : () => AnswerWallJoinsSettings(gap), false,
                pick == null ? new[] { "--save", saved } : new[] { "--save", saved, "--pick", pick });
            // The walls are taken in the saved file's order: walls[0] is read as wall 3 and
            // walls[1] as wall 4.
            XElement[] walls = XDocument.Load(saved).Root.Elements("Element").Where(e => (string)e.Attribute("class") == "Wall").ToArray();
            // A null in the data means the attribute must be missing. Casting an absent attribute
            // to string gives null, so null == null passes.
            Assert.True(join0 == (string)walls[0].Attribute("join0") && join1 == (string)walls[0].Attribute("join1"), output);
            // With the 0.5 ft half thickness, shortening moves wall 3's start from 0 to 0.5 (wall
            // 4's face), while wall 4's start moves from 0 to -0.5, across wall 3. Lengthening
            // swaps the signs. In the gap row wall 3 starts at 0.5 + 100 / 304.8 = 0.828084 ft.
            if (location3 != null)
                Assert.True(location3 == (string)walls[0].Element("Location").Attribute("curve") && location4 == (string)walls[1].Element("Location").Attribute("curve"), output);
        }
    
        /// <summary>
        /// One 20 ft wall hosts two doors of the same type, at x = 5 and x = 15. Only door 7 is
        /// handFlipped. Both doors start with an empty Mark, which the expected lines quote as "".
        /// </summary>
        private const string Doors = @"<Model title=""Browser"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;20,0,0""/>
  </Element>
  <Element id=""11"" class=""Family"" name=""Single Door"" category=""OST_Doors""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Door"" category=""OST_Doors"" family=""11"">
    <Parameter name=""IFC Predefined Type"" builtin=""IFC_EXPORT_PREDEFINEDTYPE"" storage=""String"">SingleSwingLeft</Parameter>
  </Element>
  <Element id=""6"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
  </Element>
  <Element id=""7"" class=""FamilyInstance"" name=""Door"" category=""OST_Doors"" type=""5"" level=""1"" handFlipped=""true"">
    <Location point=""15,0,0""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">3</Parameter>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String""/>
  </Element>
</Model>";

        /// <summary>
        /// Answers the swing-direction / flip settings dialog with the two texts to write.
        /// </summary>
        private static void AnswerSwingDialog(string left, string right)
        {
            Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Forms.FormSDConfig>(form =>
            {
                // Controls.Find with true searches all child controls, and Single throws unless
                // exactly one control has the name.
                form.Controls.Find("TextBoxMarkLeft", true).Single().Text = left;
                form.Controls.Find("TextBoxMarkRight", true).Single().Text = right;
                ((Button)form.Controls.Find("ButtonOK", true).Single()).PerformClick();
            });
        }

        [Fact]
        public void WriteFlipOrientationMarksTheMirroredDoor()
        {
            // Door 6, not flipped, gets the first text and the hand-flipped door 7 gets the
            // second.
            string output = RunMenuItem(Doors, "6,7", "Mark", "menuItemWriteHandFlipOrientation", () => AnswerSwingDialog("Plain", "Mirrored"));
            Assert.True(output.Contains("changed 6 Mark: \"\" -> \"Plain\"") && output.Contains("changed 7 Mark: \"\" -> \"Mirrored\""), output);
        }

        [Fact]
        public void SwingDirectionMarksEachDoorFromItsOperationAndMirroring()
        {
            // Both doors share the IFC predefined type SingleSwingLeft. The expected marks give
            // door 6 the text entered as right, and the hand-flipped door 7 the text entered as
            // left.
            string output = RunMenuItem(Doors, "6,7", "Mark", "menuItemSetSwingDirection", () => AnswerSwingDialog("L", "R"));
            Assert.True(output.Contains("changed 6 Mark: \"\" -> \"R\"") && output.Contains("changed 7 Mark: \"\" -> \"L\""), output);
        }
    
        [Fact]
        public void SortMarkNumbersTheWallsByTheChosenParameter()
        {
            // The trailing true is columnOnly, so only the Mark cells are selected when the job
            // runs.
            string output = RunMenuItem(Walls, "3,4", "Mark", "menuItemSortMark", () =>
                WhenShown("FormSortMark", form =>
                {
                    ((TabControl)form.Controls.Find("TabControl1", true).Single()).SelectedIndex = 1;
                    Control numberBy = form.Controls.Find("SmParameterCollectorNumberBy", true).Single();
                    ListBox all = (ListBox)numberBy.Controls.Find("listBoxAll", true).Single();
                    // FindIndex gives -1 when the entry is missing, and setting SelectedIndex to
                    // -1 clears the selection.
                    all.SelectedIndex = all.Items.Cast<object>().ToList().FindIndex(x => x.ToString() == "Instance: Mark");
                    ((Button)numberBy.Controls.Find("buttonAdd", true).Single()).PerformClick();
                    ((Button)form.Controls.Find("ButtonOK", true).Single()).PerformClick();
                }), true);
            // Numbering by the Mark parameter gives W1 the number 1 and W2 the number 2.
            Assert.True(output.Contains("changed 3 Mark: \"W1\" -> \"1\"") && output.Contains("changed 4 Mark: \"W2\" -> \"2\""), output);
        }
    
        /// <summary>
        /// Three parallel 30 ft grids at x = 0, 10 and 20, named X, Y and Z.
        /// </summary>
        private const string Grids = @"<Model title=""Grids"">
  <Element id=""1"" class=""Grid"" name=""X"" category=""OST_Grids""><Location curve=""0,0,0;0,30,0""/></Element>
  <Element id=""2"" class=""Grid"" name=""Y"" category=""OST_Grids""><Location curve=""10,0,0;10,30,0""/></Element>
  <Element id=""3"" class=""Grid"" name=""Z"" category=""OST_Grids""><Location curve=""20,0,0;20,30,0""/></Element>
</Model>";

        [Fact]
        public void SortGridsRenamesTheGridsInSequence()
        {
            // The rows are started from the Level column. For grids, the same menuItemSortMark
            // item opens FormSortGrids, where for walls it opens FormSortMark.
            string output = RunMenuItem(Grids, "1,2,3", "Level", "menuItemSortMark", () =>
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids.FormSortGrids>(form =>
                {
                    foreach (DataGridViewRow row in ((DataGridView)form.Controls.Find("dgvData", true).Single()).Rows)
                        row.Selected = true;
                    form.Controls.Find("tbtbMarkSymbol", true).Single().Text = "A";
                    ((Button)form.Controls.Find("buttonMark", true).Single()).PerformClick();
                    ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
                }));
            // Only the new names A, B and C are checked, not which grid gets which letter.
            Assert.True(output.Contains("-> \"A\"") && output.Contains("-> \"B\"") && output.Contains("-> \"C\""), output);
        }
    
        /// <summary>
        /// One 10 ft wall whose type has a 0.1 ft Finish1 layer of Plaster and a 0.6 ft Structure
        /// layer of Concrete, 0.7 ft in all, with an unconnected height of 10.
        /// </summary>
        private const string CompoundWall = @"<Model title=""Explode"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""30"" class=""Material"" name=""Concrete"" category=""OST_Materials""/>
  <Element id=""31"" class=""Material"" name=""Plaster"" category=""OST_Materials""/>
  <Element id=""2"" class=""WallType"" name=""Compound"" category=""OST_Walls"">
    <Parameter name=""Type Name"" builtin=""SYMBOL_NAME_PARAM"" storage=""String"">Compound</Parameter>
    <Layer function=""Finish1"" width=""0.1"" material=""31""/>
    <Layer function=""Structure"" width=""0.6"" material=""30""/>
  </Element>
  <Element id=""3"" class=""Wall"" name=""Compound"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W1</Parameter>
    <Parameter name=""Top Constraint"" builtin=""WALL_HEIGHT_TYPE"" storage=""ElementId"">-1</Parameter>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">10</Parameter>
  </Element>
</Model>";

        [Fact]
        public void ExplodeWallReplacesTheCompoundWallByOneWallPerLayer()
        {
            // columnOnly is true, so only the wall's Mark cell is selected.
            string output = RunMenuItem(CompoundWall, "3", "Mark", "menuItemExplodeWall", null, true);
            Assert.True(output.Contains("deleted 3\n") || output.Contains("deleted 3\r"), output);
            // Each new wall is named after its layer's material and width in millimetres: 0.1 ft ×
            // 304.8 = 30.48 mm and 0.6 ft × 304.8 = 182.88 mm.
            Assert.True(output.Contains("Wall \"Plaster 30.48 mm\"") && output.Contains("Wall \"Concrete 182.88 mm\""), output);
        }
    
        [Fact]
        public void ExplodeWallTrimsTheLayersOfAWallThatMeetsAnotherInATee()
        {
            // Wall 4 runs from the middle of wall 3 and both are exploded: wall 4's layers start at
            // the near face of wall 3's layers (y = 0.3), not inside them.
            string model = CompoundWall.Replace("</Model>", @"  <Element id=""4"" class=""Wall"" name=""Compound"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""5,0,0;5,10,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W2</Parameter>
    <Parameter name=""Top Constraint"" builtin=""WALL_HEIGHT_TYPE"" storage=""ElementId"">-1</Parameter>
    <Parameter name=""Unconnected Height"" builtin=""WALL_USER_HEIGHT_PARAM"" storage=""Double"">10</Parameter>
  </Element>
</Model>");
            string output = RunMenuItem(model, "3,4", "Mark", "menuItemExplodeWall", null, true);
            // Across wall 4, a 0.7 ft width centred on x = 5 spans 4.65 to 5.35. Laying the 0.1 ft
            // layer (4.65 to 4.75) and the 0.6 ft layer (4.75 to 5.35) side by side puts their
            // centre lines at 4.7 and 5.05, the x of the expected curves.
            Assert.True(output.Contains("-> \"4.7,0.3,0;4.7,10,0\"") && output.Contains("-> \"5.05,0.3,0;5.05,10,0\""), output);
        }
    
        [Fact]
        public void ChangeTypeGivesTheDoorsTheChosenTypeOfTheirFamily()
        {
            // A second symbol of family 11, Wide Door (id 8), is inserted just before door 6, so
            // the doors have another type of their own family to change to.
            string model = Doors.Replace("<Element id=\"6\"", "<Element id=\"8\" class=\"FamilySymbol\" name=\"Wide Door\" category=\"OST_Doors\" family=\"11\"/>\n  <Element id=\"6\"");
            string output = RunMenuItem(model, "6,7", "Mark", "menuItemChangeType", () =>
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Common.Forms.FormShowData>(form =>
                {
                    foreach (DataGridViewRow row in form.dataGrid.Rows)
                        row.Selected = (string)row.Cells["FamilySymbolName"].Value == "Wide Door";
                    form.buttonOK.PerformClick();
                }));
            // Type changes are reported as element ids, 5 to 8 for both doors.
            Assert.True(output.Contains("changed 6 Type: \"5\" -> \"8\"") && output.Contains("changed 7 Type: \"5\" -> \"8\""), output);
        }
    
        [Fact]
        public void DrawTableDrawsTheGridAsTextNotesInANewDraftingView()
        {
            // A text note type with size and font parameters is put ahead of the level element.
            string model = Walls.Replace("<Element id=\"1\" class=\"Level\"", @"<Element id=""9"" class=""TextNoteType"" name=""2.5mm Arial"" category=""OST_TextNotes"">
    <Parameter name=""Text Size"" builtin=""TEXT_SIZE"" storage=""Double"">0.0082</Parameter>
    <Parameter name=""Text Font"" builtin=""TEXT_FONT"" storage=""String"">Arial</Parameter>
  </Element>
  <Element id=""1"" class=""Level""");
            string output = RunBrowser(model, "CommandElementBrowser", "3,4", form =>
            {
                // Both handlers are registered before buttonDrawTable is clicked: the format
                // dialog is confirmed, and a MessageBoxForm is closed when it shows.
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.DrawDataTable.TableDataFormatForm>(table =>
                    ((Button)table.Controls.Find("buttonOK", true).Single()).PerformClick());
                WhenShown("MessageBoxForm", message => message.Close());
                ((Button)form.Controls.Find("buttonDrawTable", true).Single()).PerformClick();
            });
            // One drafting view; a note per header cell and per cell of the two rows (the footer is empty).
            Assert.True(output.Contains("ViewDrafting \"Drafting View 1\"") && output.Contains("Name: \"Drafting View 1\" -> \"Draw Table\""), output);
            // Lines are counted after splitting on '\n', so output with "\r\n" endings still gives
            // one line per note.
            Assert.True(output.Split('\n').Count(line => line.Contains("TextNote \"Text\"")) == 6, output);
        }
    
        /// <summary>
        /// Answers the family browser of the replace jobs: picks the type named typeName, keeps the
        /// new type's own dimensions and confirms.
        /// </summary>
        private static void AnswerCategoryBrowser(string typeName)
        {
            Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Forms.CategoryBrowserForm>(form =>
            {
                TreeView tree = (TreeView)form.Controls.Find("familyTree", true).Single();
                tree.ExpandAll();
                // find starts as null so the lambda can call itself. Select is lazy, so
                // FirstOrDefault stops at the first node named typeName in depth-first order, and
                // a missing name leaves no node selected.
                Func<TreeNodeCollection, TreeNode> find = null;
                find = nodes => nodes.Cast<TreeNode>().Select(n => n.Text == typeName ? n : find(n.Nodes)).FirstOrDefault(n => n != null);
                tree.SelectedNode = find(tree.Nodes);
                CheckBox keepOldDimensions = (CheckBox)form.Controls.Find("checkBoxKeepOldDimensions", true).Single();
                keepOldDimensions.Checked = false;
                ((Button)form.Controls.Find("buttonOK", true).Single()).PerformClick();
            });
        }

        [Fact]
        public void ReplaceDoorPutsTheChosenDoorTypeInPlace()
        {
            // Both door families get FAMILY_HOSTING_BEHAVIOR 1. A Double Door family 12 is added
            // with its symbol 8, named Double, which is the type the family browser picks.
            string model = Doors.Replace("<Element id=\"11\" class=\"Family\" name=\"Single Door\" category=\"OST_Doors\"/>", @"<Element id=""11"" class=""Family"" name=""Single Door"" category=""OST_Doors""><Parameter name=""Host"" builtin=""FAMILY_HOSTING_BEHAVIOR"" storage=""Integer"">1</Parameter></Element>
  <Element id=""12"" class=""Family"" name=""Double Door"" category=""OST_Doors""><Parameter name=""Host"" builtin=""FAMILY_HOSTING_BEHAVIOR"" storage=""Integer"">1</Parameter></Element>
  <Element id=""8"" class=""FamilySymbol"" name=""Double"" category=""OST_Doors"" family=""12""/>");
            string output = RunMenuItem(model, "6,7", "Mark", "menuItemReplaceDoor", () => AnswerCategoryBrowser("Double"), true);
            Assert.True(output.Contains("changed 6 Type: \"5\" -> \"8\"") && output.Contains("changed 7 Type: \"5\" -> \"8\""), output);
        }
    
        /// <summary>
        /// Two furniture families with FAMILY_HOSTING_BEHAVIOR 0, each with one symbol, and a
        /// single desk of type 5. Round Table (symbol 8) belongs to the other family, 12.
        /// </summary>
        private const string Furniture = @"<Model title=""Browser"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""11"" class=""Family"" name=""Desk"" category=""OST_Furniture""><Parameter name=""Host"" builtin=""FAMILY_HOSTING_BEHAVIOR"" storage=""Integer"">0</Parameter></Element>
  <Element id=""12"" class=""Family"" name=""Table"" category=""OST_Furniture""><Parameter name=""Host"" builtin=""FAMILY_HOSTING_BEHAVIOR"" storage=""Integer"">0</Parameter></Element>
  <Element id=""5"" class=""FamilySymbol"" name=""Desk 120"" category=""OST_Furniture"" family=""11""/>
  <Element id=""8"" class=""FamilySymbol"" name=""Round Table"" category=""OST_Furniture"" family=""12""/>
  <Element id=""6"" class=""FamilyInstance"" name=""Desk"" category=""OST_Furniture"" type=""5"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">D1</Parameter>
  </Element>
</Model>";

        [Fact]
        public void ReplaceTypeGivesTheInstanceATypeOfAnotherFamily()
        {
            string output = RunMenuItem(Furniture, "6", "Mark", "menuItemReplaceType", () => AnswerCategoryBrowser("Round Table"), true);
            // The desk's type moves from 5 in family 11 to 8 in family 12.
            Assert.True(output.Contains("changed 6 Type: \"5\" -> \"8\""), output);
        }
    }
}
