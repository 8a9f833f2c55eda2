/*
 * Runs the MEP and insertion commands through BidHost.Run against small XML models written inline,
 * and checks the host's text output, a saved model or a saved settings file. Before each run,
 * handlers are registered with Dialogs.WhenShown to answer the command's dialogs. They work the
 * WinForms controls, found by name, the way a user would, using the Click, Type and Choose
 * helpers. They store what they read in locals that the asserts check after Run returns. Two
 * handlers catch their own exceptions, still close or confirm the form so the run ends, and the
 * test rethrows afterwards with the host output as message. Every model is a constant except the
 * sprinkler network, which Supply and Connectors build.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The MEP and insertion commands of part 002 (section D) as the host program runs them.
    /// </summary>
    public class MepJobsTests : OwnSettings
    {
        // A heating line as the host's connectors carry it: a boiler (20) feeds a valve (21) that feeds a radiator (22).
        private const string HeatingLine = @"<Model title=""Heating"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Family"" name=""Heating"" category=""OST_MechanicalEquipment""/>
  <Element id=""3"" class=""FamilySymbol"" name=""Boiler"" category=""OST_MechanicalEquipment"" family=""2""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Valve"" category=""OST_PipeAccessory"" family=""2""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Radiator"" category=""OST_MechanicalEquipment"" family=""2""/>
  <Element id=""20"" class=""FamilyInstance"" name=""Boiler"" category=""OST_MechanicalEquipment"" type=""3"" level=""1"">
    <Location point=""0,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Connector origin=""1,0,0"" flow=""Out"" connectedTo=""21:0""/>
  </Element>
  <Element id=""21"" class=""FamilyInstance"" name=""Valve"" category=""OST_PipeAccessory"" type=""4"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Connector origin=""4,0,0"" flow=""In"" connectedTo=""20:0""/>
    <Connector origin=""6,0,0"" flow=""Out"" pressureDrop=""5"" connectedTo=""22:0""/>
  </Element>
  <Element id=""22"" class=""FamilyInstance"" name=""Radiator"" category=""OST_MechanicalEquipment"" type=""5"" level=""1"">
    <Location point=""10,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Parameter name=""Pressure Drop"" builtin=""ROHC_PRESSURE_DROP"" storage=""Double"">3</Parameter>
    <Connector origin=""9,0,0"" flow=""In"" connectedTo=""21:1""/>
  </Element>
</Model>";

        /// <summary>Runs the system browser on the selection, closes it and gives its tree's node texts, top down.</summary>
        private static string SystemBrowserTree(string model, string select, out string output)
        {
            // Filled by the handler while the form is shown and read only after BidHost.Run
            // returns; it stays null if the command never shows a SystemElementsForm.
            string nodes = null;
            // Registered before the run so it is in place when the command shows its browser; the
            // handler reads the tree and then closes the form.
            Dialogs.WhenShown<SystemElementsForm>(form =>
            {
                // Searches nested controls too; First throws if no TreeView named treeViewIn
                // exists, so a renamed control fails the run instead of giving null.
                TreeView tree = form.Controls.Find("treeViewIn", true).OfType<TreeView>().First();
                // Flatten yields each node before its children, so the joined text lists the tree
                // depth first, each parent before its subtree, with | between nodes.
                nodes = string.Join("|", Flatten(tree.Nodes).Select(n => n.Text));
                form.Close();
            });
            // The select argument is the element id the walk starts from; output receives the
            // host's log so callers can assert on the result line.
            output = BidHost.Run(model, "CommandSystemBrowser", 0, "--select", select);
            return nodes;
        }

        [Fact]
        public void SystemBrowserShowsTheTreeWithPressureAndLineDrops()
        {
            string output;
            // The walk starts at the radiator 22. The model stores drops as Pa times 0.3048, so
            // the radiator's 3 shows as 9.843 and the valve's outlet drop of 5 as 16.404. The
            // boiler's line drop is then 9.843 + 16.404 = 26.247, and the radiator, with nothing
            // downstream, has 0.
            string nodes = SystemBrowserTree(HeatingLine, "22", out output);
            // The handler closes the browser without confirming it, and the run is expected to end
            // as Cancelled.
            Assert.Contains("Result: Cancelled", output);
            // Walked from the radiator back to the boiler; each node's line drop sums the drops downstream of it.
            Assert.Equal("Mechanical Equipment: PD=9.843;  LPD=0; NPF=0;|Pipe Accessories: PD=16.404;  LPD=9.843; NPF=0;|Mechanical Equipment: PD=0;  LPD=26.247; NPF=0;", nodes);
        }

        [Fact]
        public void SystemBrowserShowsAnEditedValueAfterAnotherNodeWasSelected()
        {
            // An exception raised inside the handler is kept here rather than thrown, so the form
            // is still closed and the run can end.
            System.Exception error = null;
            string shown = null;
            Dialogs.WhenShown<SystemElementsForm>(form =>
            {
                try
                {
                    TreeView tree = form.Controls.Find("treeViewIn", true).OfType<TreeView>().First();
                    DataGridView grid = form.Controls.Find("dataGridView", true).OfType<DataGridView>().First();
                    // The user types a mark for the radiator, selects the valve's node, then the radiator's again.
                    Type(grid, grid.Rows[0].Cells["Mark"], "R1");
                    // Moving to the first child node and back to the root is the sequence under
                    // check; the root node is the radiator, where the walk began.
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    tree.SelectedNode = tree.Nodes[0];
                    // Reads the Mark column of every row except the grid's empty new row; the
                    // expected R1|| means three rows, the radiator's with R1 and two empty ones.
                    shown = string.Join("|", grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Mark"].FormattedValue));
                }
                catch (System.Exception e)
                {
                    error = e;
                }
                // Runs even after an exception, so the command returns and the error can be
                // reported.
                form.Close();
            });
            string output = BidHost.Run(HeatingLine, "CommandSystemBrowser", 0, "--select", "22");
            // Rethrows with the host's output as message and the handler's exception as inner one,
            // so a failure inside the dialog shows both.
            if (error != null) throw new System.Exception(output, error);
            Assert.Equal("R1||", shown);
        }

        // A boiler (20) feeds an elbow (21), a pipe (24) and a radiator (22): water at 1 m/s (3.28084 ft/s) in a
        // piping system (40) whose type (41) holds the fluid density, 1000 kg/m³ (28.316846592 kg/ft³).
        private const string ElbowLine = @"<Model title=""Heating"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Family"" name=""Heating"" category=""OST_MechanicalEquipment""/>
  <Element id=""6"" class=""Family"" name=""Elbow"" category=""OST_PipeFitting"">
    <Parameter name=""Part Type"" builtin=""FAMILY_CONTENT_PART_TYPE"" storage=""Integer"">6</Parameter>
  </Element>
  <Element id=""3"" class=""FamilySymbol"" name=""Boiler"" category=""OST_MechanicalEquipment"" family=""2""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Elbow"" category=""OST_PipeFitting"" family=""6""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Radiator"" category=""OST_MechanicalEquipment"" family=""2""/>
  <Element id=""20"" class=""FamilyInstance"" name=""Boiler"" category=""OST_MechanicalEquipment"" type=""3"" level=""1"">
    <Location point=""0,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Connector origin=""1,0,0"" flow=""Out"" connectedTo=""21:0""/>
  </Element>
  <Element id=""21"" class=""FamilyInstance"" name=""Elbow"" category=""OST_PipeFitting"" type=""4"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Connector origin=""4,0,0"" flow=""In"" connectedTo=""20:0""/>
    <Connector origin=""6,0,0"" flow=""Out"" connectedTo=""24:0""/>
  </Element>
  <Element id=""7"" class=""Plumbing.PipeType"" name=""Standard"" category=""OST_PipeCurves""/>
  <Element id=""24"" class=""Plumbing.Pipe"" name=""Standard"" category=""OST_PipeCurves"" type=""7"" level=""1"">
    <Location curve=""6,0,0;9,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Parameter name=""Velocity"" builtin=""RBS_PIPE_VELOCITY_PARAM"" storage=""Double"">3.280839895</Parameter>
    <Connector flow=""In"" connectedTo=""21:1""/>
    <Connector flow=""Out"" connectedTo=""22:0""/>
  </Element>
  <Element id=""22"" class=""FamilyInstance"" name=""Radiator"" category=""OST_MechanicalEquipment"" type=""5"" level=""1"">
    <Location point=""10,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Parameter name=""Pressure Drop"" builtin=""ROHC_PRESSURE_DROP"" storage=""Double"">3</Parameter>
    <Connector origin=""9,0,0"" flow=""In"" connectedTo=""24:1""/>
  </Element>
  <Element id=""41"" class=""ElementType"" name=""Hydronic Supply"">
    <Parameter name=""Fluid Density"" builtin=""RBS_PIPE_FLUID_DENSITY_PARAM"" storage=""Double"">28.316846592</Parameter>
  </Element>
  <Element id=""40"" class=""Plumbing.PipingSystem"" name=""Hydronic Supply 1"" type=""41"">
    <Member id=""20""/><Member id=""21""/><Member id=""24""/><Member id=""22""/>
  </Element>
</Model>";

        [Fact]
        public void SystemBrowserAddsTheElbowDropFromTheFluidDensity()
        {
            string output;
            // The walk starts at the pipe 24. The elbow's 350 Pa shows in no node's PD: the pipe
            // and the elbow both carry only the radiator's 9.843 as line drop, and only the
            // boiler's line drop takes it in.
            string nodes = SystemBrowserTree(ElbowLine, "24", out output);
            Assert.Contains("Result: Cancelled", output);
            // Walked from the pipe back to the boiler. The elbow (K 0.7 without radius and diameter) drops
            // 0.7 · 1000 kg/m³ · (1 m/s)² / 2 = 350 Pa, which the boiler's line drop adds to the radiator's 9.843.
            Assert.Equal("Pipes: PD=0;  LPD=9.843; NPF=0;|Pipe Fittings: PD=0;  LPD=9.843; NPF=0;|Mechanical Equipment: PD=0;  LPD=359.843; NPF=0;", nodes);
        }

        // A two-circuit heating network: the boiler's supply (20) feeds through a tee (23) two radiators with
        // balancing valves, 26 (drop 1 on the supply side, 3 on the return: 4 in all) and 27 (4 and 5: 9 in all),
        // which return through a tee (31) to the boiler's return (30).
        private const string TwoCircuits = @"<Model title=""Balancing"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Family"" name=""Heating"" category=""OST_MechanicalEquipment""/>
  <Element id=""3"" class=""FamilySymbol"" name=""Boiler"" category=""OST_MechanicalEquipment"" family=""2""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Radiator"" category=""OST_MechanicalEquipment"" family=""2""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Tee"" category=""OST_PipeFitting"" family=""2""/>
  <Element id=""20"" class=""FamilyInstance"" name=""Boiler"" category=""OST_MechanicalEquipment"" type=""3"" level=""1"">
    <Location point=""0,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String"">Supply</Parameter>
    <Parameter name=""Balanced"" storage=""Integer"">0</Parameter>
    <Connector origin=""0,0,0"" flow=""Out"" connectedTo=""23:0""/>
  </Element>
  <Element id=""23"" class=""FamilyInstance"" name=""Tee"" category=""OST_PipeFitting"" type=""5"" level=""1"">
    <Location point=""1,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String"">Supply</Parameter>
    <Parameter name=""Balanced"" storage=""Integer"">0</Parameter>
    <Connector origin=""1,0,0"" flow=""In"" connectedTo=""20:0""/>
    <Connector origin=""1,0,0"" flow=""Out"" connectedTo=""26:0""/>
    <Connector origin=""1,0,0"" flow=""Out"" connectedTo=""27:0""/>
  </Element>
  <Element id=""26"" class=""FamilyInstance"" name=""Radiator"" category=""OST_MechanicalEquipment"" type=""4"" level=""1"">
    <Location point=""3,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Parameter name=""Balanced"" storage=""Integer"">0</Parameter>
    <Parameter name=""Pressure Drop B"" storage=""Double"">0</Parameter>
    <Connector origin=""3,0,0"" flow=""In"" pressureDrop=""1"" connectedTo=""23:1""/>
    <Connector origin=""3,0,0"" flow=""Out"" pressureDrop=""3"" connectedTo=""31:1""/>
  </Element>
  <Element id=""27"" class=""FamilyInstance"" name=""Radiator"" category=""OST_MechanicalEquipment"" type=""4"" level=""1"">
    <Location point=""3,2,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String""></Parameter>
    <Parameter name=""Balanced"" storage=""Integer"">0</Parameter>
    <Parameter name=""Pressure Drop B"" storage=""Double"">0</Parameter>
    <Connector origin=""3,2,0"" flow=""In"" pressureDrop=""4"" connectedTo=""23:2""/>
    <Connector origin=""3,2,0"" flow=""Out"" pressureDrop=""5"" connectedTo=""31:2""/>
  </Element>
  <Element id=""31"" class=""FamilyInstance"" name=""Tee"" category=""OST_PipeFitting"" type=""5"" level=""1"">
    <Location point=""4,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String"">Return</Parameter>
    <Parameter name=""Balanced"" storage=""Integer"">0</Parameter>
    <Connector origin=""4,0,0"" flow=""Out"" connectedTo=""30:0""/>
    <Connector origin=""4,0,0"" flow=""In"" connectedTo=""26:1""/>
    <Connector origin=""4,0,0"" flow=""In"" connectedTo=""27:1""/>
  </Element>
  <Element id=""30"" class=""FamilyInstance"" name=""Boiler"" category=""OST_MechanicalEquipment"" type=""3"" level=""1"">
    <Location point=""5,0,0""/>
    <Parameter name=""System Classification"" builtin=""RBS_SYSTEM_CLASSIFICATION_PARAM"" storage=""String"">Return</Parameter>
    <Parameter name=""Balanced"" storage=""Integer"">0</Parameter>
    <Connector origin=""5,0,0"" flow=""In"" connectedTo=""31:0""/>
  </Element>
</Model>";

        [Fact]
        public void BalancingGivesTheLighterCircuitTheDifference()
        {
            // Two picks are given in order, the supply boiler 20 and then the return boiler 30,
            // the two ends between which both circuits run.
            string output = BidHost.Run(TwoCircuits, "CommandBalanceSystem", 0, "--pick", "20", "--pick", "30");
            // The valve makes up the whole circuit's difference, 9 - 4, and the return pass keeps it.
            Assert.Contains("changed 26 Pressure Drop B: \"0\" -> \"5\"", output);
            // A change starting from 5 would mean a later pass rewrote the value set by the first
            // one, so none may appear.
            Assert.DoesNotContain("changed 26 Pressure Drop B: \"5\"", output);
            // Radiator 27 has the larger total drop, 9, so it gets no balancing drop at all.
            Assert.DoesNotContain("changed 27 Pressure Drop B", output);
        }

        /// <summary>
        /// A model with no elements; the rules are not written into the model but into a settings
        /// file, which the test reads.
        /// </summary>
        private const string Empty = @"<Model title=""Rules"" units=""METRIC""/>";

        [Fact]
        public void InterferenceRulesTypedInTheGridAreSavedWithTheirParameters()
        {
            // The command writes its rules to this fixed file under the user's application data
            // folder; deleting it first makes the reads below see only what this run saved.
            string saved = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "BID Extensions", "Revit 2016\\_InterferenceCheck_RuleParameterConfiguration.xml");
            System.IO.File.Delete(saved);
            string shown = null;
            // Any Form the command shows goes to this handler; the rules dialog is expected, with
            // a rule grid named dgData and a parameter grid named dataGrid.
            Dialogs.WhenShown<Form>(form =>
            {
                DataGridView grid = form.Controls.Find("dgData", true).OfType<DataGridView>().First();
                // As a user types a rule into the new row: a name, the category and the related one,
                // a point-based insert with a cylinder around it, active.
                Type(grid, grid.Rows[0].Cells["RuleName"], "Sprinkler clearance");
                // Each combo cell is chosen by its shown text; if an item text is missing, Choose
                // leaves the cell as it was and the check on the shown values below fails.
                Choose(grid, "RelatedCategory", "Sprinklers");
                Choose(grid, "InsertFamilyType", "Point Based");
                Choose(grid, "RelatedCategory1", "-- All Categories");
                Choose(grid, "Shape", "Cilinder");
                // A check box cell has no editing control, so Type cannot be used. The cell is
                // made current, put in edit mode, given true through IDataGridViewEditingCell and
                // marked dirty, so the grid takes the value as changed.
                Click(grid, grid.Rows[0].Cells["Active"]);
                grid.BeginEdit(true);
                ((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = true;
                grid.NotifyCurrentCellDirty(true);
                // The cylinder's radius and height, in the panel of the selected rule.
                Click(grid, grid.Rows[0].Cells["RuleName"]);
                // The parameter grid lists the selected rule's parameters; rows 0 and 1 take the
                // cylinder's two values.
                DataGridView parameters = form.Controls.Find("dataGrid", true).OfType<DataGridView>().First();
                // Row 0 is typed again after row 1; the count of exactly two stored 3.28 values
                // below shows that the repeat adds no third value.
                foreach (int row in new[] { 0, 1, 0 })
                    Type(parameters, parameters.Rows[row].Cells["Value"], "1000");
                // Joins the visible cells of the rule's row, in column order, as their shown text;
                // the Active check box shows True once committed.
                shown = string.Join("|", grid.Rows[0].Cells.Cast<DataGridViewCell>().Where(c => c.Visible).Select(c => c.FormattedValue));
                // Confirming the dialog is what saves the rules and lets the command report
                // success.
                form.AcceptButton.PerformClick();
            });
            string output = BidHost.Run(Empty, "CommandInterferenceRules", 0);
            Assert.Contains("Result: Succeeded", output);
            Assert.Equal("Sprinkler clearance|Sprinklers|Point Based|-- All Categories|Cilinder|True", shown);
            string rules = System.IO.File.ReadAllText(saved);
            Assert.Contains("<RuleName>Sprinkler clearance</RuleName>", rules);
            // The shape is saved as a number, 2 for the Cilinder item.
            Assert.Contains("<Shape>2</Shape>", rules);
            // Rule parameters are written as escaped XML text inside the rules file, which is why
            // their tags are searched for in escaped form.
            Assert.Contains("Radius&lt;/Name&gt;", rules);
            // Each typed 1000 is divided by 304.8, millimetres to feet, giving 3.2808…; two
            // matches mean that both cylinder values were stored.
            Assert.Equal(2, Regex.Matches(rules, "ValueDouble&gt;3.28").Count);

            // Reopened: the user enters the new row below the rule and types a second one there, a
            // line-based cylinder of radius 100 around pipes, then changes the first rule's radius to
            // 250 and clicks OK at once.
            string key = Regex.Match(rules, "<Guid>([^<]*)</Guid>").Groups[1].Value;
            // As in the browser test, a handler error is kept and rethrown after the run, so the
            // dialog is still confirmed and the command returns.
            System.Exception error = null;
            Dialogs.WhenShown<Form>(form =>
            {
                try
                {
                    DataGridView grid = form.Controls.Find("dgData", true).OfType<DataGridView>().First();
                    // Row 1 exists because the reloaded grid holds the saved rule in row 0 and its
                    // new row right after it.
                    Type(grid, grid.Rows[1].Cells["RuleName"], "Pipe clearance");
                    // The optional row argument makes Choose work on the second rule's cells
                    // instead of the first's.
                    Choose(grid, "RelatedCategory", "PipeCurves", 1);
                    Choose(grid, "InsertFamilyType", "Line Based", 1);
                    Choose(grid, "RelatedCategory1", "-- All Categories", 1);
                    Choose(grid, "Shape", "Cilinder", 1);
                    // Selecting the second rule fills the parameter grid with that rule's values,
                    // so the 100 typed next goes to it.
                    Click(grid, grid.Rows[1].Cells["RuleName"]);
                    // Looked up again because this handler works on a new instance of the dialog,
                    // not the one from the first session.
                    DataGridView parameters = form.Controls.Find("dataGrid", true).OfType<DataGridView>().First();
                    Type(parameters, parameters.Rows[0].Cells["Value"], "100");
                    // Going back to the first rule loads its parameters into the same grid before
                    // 250 replaces its row 0 value.
                    Click(grid, grid.Rows[0].Cells["RuleName"]);
                    Type(parameters, parameters.Rows[0].Cells["Value"], "250");
                }
                catch (System.Exception e)
                {
                    error = e;
                }
                // Confirms even after an error, so the rules are saved and the run returns.
                form.AcceptButton.PerformClick();
            });
            output = BidHost.Run(Empty, "CommandInterferenceRules", 0);
            if (error != null) throw new System.Exception(output, error);
            Assert.Contains("Result: Succeeded", output);
            rules = System.IO.File.ReadAllText(saved);
            // The first rule keeps its key, stays active and has the new radius; the second has its own.
            Assert.Equal(2, Regex.Matches(rules, "<Guid>").Count);
            // The first rule's key, read from the first save, must come back unchanged.
            Assert.Contains("<Guid>" + key + "</Guid>", rules);
            // Only the first rule was ticked Active, in the first session, so exactly one true
            // value may appear.
            Assert.Single(Regex.Matches(rules, "<Active>true</Active>").Cast<Match>());
            // 0.820 is 250 / 304.8 for the first rule's new radius. 3.28 is the height of 1000 it
            // kept, and 0.328 is 100 / 304.8 for the second rule's radius.
            Assert.Contains("ValueDouble&gt;0.820", rules);
            Assert.Contains("ValueDouble&gt;3.28", rules);
            Assert.Contains("ValueDouble&gt;0.328", rules);
        }

        // Makes the cell current as a user's click does; Mono's grid may keep the cell it has at the
        // first click after an edit.
        private static void Click(DataGridView grid, DataGridViewCell cell)
        {
            // Stops as soon as the cell is current and tries at most twice, so a cell the grid
            // refuses cannot loop forever; the callers' later checks catch that case.
            for (int i = 0; i < 2 && grid.CurrentCell != cell; i++)
                grid.CurrentCell = cell;
        }

        // Types text into a cell as a user does.
        private static void Type(DataGridView grid, DataGridViewCell cell, string text)
        {
            // Needs a cell with an editing control such as a text box; check box cells are set
            // another way in the rules test.
            Click(grid, cell);
            // BeginEdit(true) asks for the cell's contents to be selected, as when a user starts
            // editing a cell.
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            // Marking the cell dirty makes the grid treat the text as a change, which EndEdit then
            // commits to the cell's value.
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
        }

        // Picks an item of a combo box cell of the first row (or of the row given) as a user does, again
        // where Mono's grid ends the first edit of an empty cell on its own.
        private static void Choose(DataGridView grid, string column, string item, int row = 0)
        {
            // The row is picked by index; the default 0 is the first rule, or the new row of an
            // empty grid.
            DataGridViewCell cell = grid.Rows[row].Cells[column];
            // Retries once if the first edit ends before the item is set; the loop also ends at
            // once when the cell already shows the item, so choosing the current value does
            // nothing.
            for (int i = 0; i < 2 && !item.Equals(cell.FormattedValue); i++)
            {
                Click(grid, cell);
                grid.BeginEdit(true);
                // The editing control is a ComboBox only for a combo cell in edit mode; otherwise
                // this pass does nothing and the loop tries again.
                ComboBox combo = grid.EditingControl as ComboBox;
                if (combo != null)
                {
                    // FindStringExact gives -1 for an unknown item, which clears the selection, so
                    // the cell never shows that item and the loop gives up after two passes.
                    combo.SelectedIndex = combo.FindStringExact(item);
                    grid.EndEdit();
                }
            }
        }

        // A sprinkler network: a valve (20) feeds a tee (21) whose branches are a tee (22) with 18 heads (100-117)
        // and a tee (23) with two (120, 121).
        private static readonly string SprinklerBranch = @"<Model title=""Sprinklers"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""Family"" name=""Fire"" category=""OST_PipeFitting""/>
  <Element id=""3"" class=""FamilySymbol"" name=""Valve"" category=""OST_PipeAccessory"" family=""2""/>
  <Element id=""4"" class=""FamilySymbol"" name=""Tee"" category=""OST_PipeFitting"" family=""2""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Head"" category=""OST_Sprinklers"" family=""2""/>"
            + Supply(20, "Valve", "OST_PipeAccessory", 3, "0,0,10", "<Connector origin=\"0,0,10\" flow=\"Out\" connectedTo=\"21:0\"/>")
            + Supply(21, "Tee", "OST_PipeFitting", 4, "5,0,10", Connectors("5,0,10", "20:0", "22:0", "23:0"))
            + Supply(22, "Tee", "OST_PipeFitting", 4, "10,0,10", Connectors("10,0,10", "21:1", Enumerable.Range(100, 18).Select(h => h + ":0").ToArray()))
            + Supply(23, "Tee", "OST_PipeFitting", 4, "5,5,10", Connectors("5,5,10", "21:2", "120:0", "121:0"))
            + string.Concat(Enumerable.Range(0, 18).Select(k => Supply(100 + k, "Head", "OST_Sprinklers", 5, (10 + k) + ",1,10", Connectors((10 + k) + ",1,10", "22:" + (k + 1)))))
            + string.Concat(Enumerable.Range(0, 2).Select(k => Supply(120 + k, "Head", "OST_Sprinklers", 5, "5," + (6 + k) + ",10", Connectors("5," + (6 + k) + ",10", "23:" + (k + 1)))))
            + "</Model>";

        // An element of the supply system with its connectors.
        private static string Supply(int id, string name, string category, int type, string point, string connectors)
        {
            // Every element built here is a FamilyInstance on level 1 with its System
            // Classification set to Supply; the given strings are joined into the attributes as
            // they are.
            return "<Element id=\"" + id + "\" class=\"FamilyInstance\" name=\"" + name + "\" category=\"" + category + "\" type=\"" + type + "\" level=\"1\">"
                + "<Location point=\"" + point + "\"/><Parameter name=\"System Classification\" builtin=\"RBS_SYSTEM_CLASSIFICATION_PARAM\" storage=\"String\">Supply</Parameter>"
                + connectors + "</Element>";
        }

        // A connector flowing in from the first element, then one flowing out to each of the others.
        private static string Connectors(string point, string from, params string[] to)
        {
            // Connector order fixes the indices that other elements use in connectedTo: index 0 is
            // the In connector and index n the n-th Out one. For example, Connectors("5,0,10",
            // "20:0", "22:0", "23:0") gives tee 21 an inlet from 20:0 and outlets 1 and 2, which
            // tees 22 and 23 name as 21:1 and 21:2. Head 100 + k likewise names 22:(k + 1).
            return "<Connector origin=\"" + point + "\" flow=\"In\" connectedTo=\"" + from + "\"/>"
                + string.Concat(to.Select(t => "<Connector origin=\"" + point + "\" flow=\"Out\" connectedTo=\"" + t + "\"/>"));
        }

        [Fact]
        public void SprinklerDesignPointsBindTheirParametersAndMarkTheFittingAtTheLimit()
        {
            // Any Form the command shows is closed at once, so the run never waits on a dialog;
            // nothing shown in it is checked.
            Dialogs.WhenShown<Form>(form => form.Close());
            // GetTempFileName creates an empty file. --save writes the resulting model there, and
            // it is read and deleted before any assert, so a failing assert leaves no file behind.
            string saved = System.IO.Path.GetTempFileName();
            string output = BidHost.Run(SprinklerBranch, "CommandSprinklerDesignPoints", 0, "--pick", "20", "--save", saved);
            string model = System.IO.File.ReadAllText(saved);
            System.IO.File.Delete(saved);
            Assert.Contains("Result: Succeeded", output);
            // Each of these five parameter names must appear as a binding in the saved model.
            foreach (string name in new[] { "NPF", "Range Connection Type", "Range Number", "Range Sprinklers Count", "Design Point" })
                Assert.Contains("<Binding name=\"" + name + "\"", model);
            // The design point goes on the fitting whose branch reaches the 18 heads of the limit.
            Assert.Contains("changed 22 Design Point: \"0\" -> \"1\"", output);
            // Tee 21, upstream of both branches and all 20 heads, must stay unmarked even though
            // more heads lie behind it than behind tee 22.
            Assert.DoesNotContain("changed 21 Design Point", output);
        }

        // A round duct along x at 8 ft with a hanger (30) on it facing +y, and a wall 1 ft thick along y = 6.
        private const string DuctHangerWall = @"<Model title=""Hangers"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls"">
    <Layer function=""Structure"" width=""1"" material=""-1""/>
  </Element>
  <Element id=""3"" class=""Mechanical.DuctType"" name=""Round"" category=""OST_DuctCurves""/>
  <Element id=""4"" class=""Family"" name=""Hanger"" category=""OST_StructConnections""/>
  <Element id=""5"" class=""FamilySymbol"" name=""Hanger"" category=""OST_StructConnections"" family=""4""/>
  <Element id=""10"" class=""Mechanical.Duct"" name=""Round"" category=""OST_DuctCurves"" type=""3"" level=""1"">
    <Location curve=""0,0,8;20,0,8""/>
    <Parameter name=""Diameter"" builtin=""RBS_CURVE_DIAMETER_PARAM"" storage=""Double"">1</Parameter>
  </Element>
  <Element id=""30"" class=""FamilyInstance"" name=""Hanger"" category=""OST_StructConnections"" type=""5"" level=""1"">
    <Location point=""10,0,8"" rotation=""0""/>
    <Parameter name=""Host Id"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">10</Parameter>
    <Parameter name=""Distance to Wall"" storage=""Double"" type=""Length"">0</Parameter>
  </Element>
  <Element id=""40"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""-5,6,0;25,6,0""/>
  </Element>
</Model>";

        [Fact]
        public void HangerGetsItsDistanceToThePickedWall()
        {
            // --select gives the hanger 30, and --pick gives the wall 40 with the picked point
            // after @, on the wall's line y = 6.
            string output = BidHost.Run(DuctHangerWall, "CommandHangers", 0, "--select", "30", "--pick", "40@10,6,5");
            // From the duct's axis to the wall's near face: 6 - 0.5.
            Match change = Regex.Match(output, "changed 30 Distance to Wall: \"0\" -> \"([0-9.]+)\"");
            Assert.True(change.Success, output);
            // Parsed with the invariant culture, so a comma-decimal locale cannot change the
            // result, and compared to 6 decimal places.
            Assert.Equal(5.5, double.Parse(change.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 6);
        }

        // A window (8) in the north wall (4) of a room (10) that needs 20000 of heat, and a wall-hosted radiator type (9)
        // of power 30000 rated for the room temperature (20 °C).
        private const string WindowAndRadiator = @"<Model title=""Heating"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""0.5"" material=""-1""/></Element>
  <Element id=""4"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1""><Location curve=""0,10,0;10,10,0""/></Element>
  <Element id=""12"" class=""Family"" name=""Fixed Window"" category=""OST_Windows""/>
  <Element id=""7"" class=""FamilySymbol"" name=""Window"" category=""OST_Windows"" family=""12""/>
  <Element id=""8"" class=""FamilyInstance"" name=""Window"" category=""OST_Windows"" type=""7"" level=""1"">
    <Location point=""5,10,3""/>
    <Parameter name=""Host"" builtin=""HOST_ID_PARAM"" storage=""ElementId"">4</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">4</Parameter>
    <Parameter name=""Room"" builtin=""ROOM_ID_PARAM"" storage=""ElementId"">10</Parameter>
  </Element>
  <Element id=""13"" class=""Family"" name=""Panel Radiator"" category=""OST_MechanicalEquipment"">
    <Parameter name=""Host"" builtin=""FAMILY_HOSTING_BEHAVIOR"" storage=""Integer"">1</Parameter>
  </Element>
  <Element id=""9"" class=""FamilySymbol"" name=""Radiator"" category=""OST_MechanicalEquipment"" family=""13"">
    <Parameter name=""Power"" storage=""Double"" type=""HVACPower"">30000</Parameter>
    <Parameter name=""Temperature-Values"" storage=""String"">75;65;20</Parameter>
    <Parameter name=""Factor"" storage=""Double"">1</Parameter>
    <Parameter name=""Width"" builtin=""FAMILY_WIDTH_PARAM"" storage=""Double"">3</Parameter>
  </Element>
  <Element id=""10"" class=""Architecture.Room"" name=""Office"" category=""OST_Rooms"" level=""1"">
    <Location point=""5,5,0""/>
    <Parameter name=""Design Heating Load"" storage=""Double"" type=""HVACHeatingLoad"">20000</Parameter>
    <Parameter name=""Number"" builtin=""ROOM_NUMBER"" storage=""String"">1</Parameter>
    <Parameter name=""θit"" storage=""Double"" type=""Temperature"">293.15</Parameter>
    <Boundary>
      <Segment curve=""0,0,0;10,0,0""/><Segment curve=""10,0,0;10,10,0""/>
      <Segment curve=""10,10,0;0,10,0"" element=""4""/><Segment curve=""0,10,0;0,0,0""/>
    </Boundary>
  </Element>
</Model>";

        [Fact]
        public void InsertElementsPlacesARadiatorUnderTheWindow()
        {
            // Filled by the callback with each chosen type and its insert rule, the Type and
            // res_InsertRule cells joined by a space.
            string chosen = null;
            ChooseRadiatorInInsertElements(form =>
            {
                // The chosen type shows in the lower grid with its rule.
                DataGridView types = form.Controls.Find("elementBrowserSymbols", true)[0].Controls.Find("dataGridView", true).OfType<DataGridView>().First();
                chosen = string.Join("|", types.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Type"].Value + " " + r.Cells["res_InsertRule"].Value));
            });
            // Only the window 8 is selected; the placed radiator is expected to be added as
            // element 15.
            string output = BidHost.Run(WindowAndRadiator, "CommandInsertElements", 0, "--select", "8");
            Assert.Equal("Radiator UnderWindowsPower", chosen);
            Assert.Contains("added 15 FamilyInstance \"Radiator\"", output);
        }

        [Fact]
        public void InsertElementsPlacesARadiatorUnderAWindowWhoseRoomIsOnTheWallsOuterSide()
        {
            // The wall runs the other way, so its orientation points into the room.
            string model = WindowAndRadiator.Replace(@"<Location curve=""0,10,0;10,10,0""/>", @"<Location curve=""10,10,0;0,10,0""/>");
            // No callback: the dialog is answered the same way without reading it.
            ChooseRadiatorInInsertElements();
            string output = BidHost.Run(model, "CommandInsertElements", 0, "--select", "8");
            // Only the kind of the added element is checked, not its id.
            Assert.Contains("FamilyInstance \"Radiator\"", output);
        }

        [Fact]
        public void InsertElementsTakesASelectionThatStartsWithAnElementWithoutCategory()
        {
            // Element 50 has no category attribute and comes first in the selection given below.
            string model = WindowAndRadiator.Replace("</Model>", @"  <Element id=""50"" class=""Element"" name=""Loose""/>
</Model>");
            ChooseRadiatorInInsertElements();
            string output = BidHost.Run(model, "CommandInsertElements", 0, "--select", "50,8");
            // The host's log serves as the failure message if no radiator was added.
            Assert.True(output.Contains("FamilyInstance \"Radiator\""), output);
        }

        /// <summary>
        /// Answers the insert-elements dialog: adds the Radiator type from the family browser, lets added (if any)
        /// look at the dialog, and confirms.
        /// </summary>
        private static void ChooseRadiatorInInsertElements(System.Action<Form> added = null)
        {
            Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.InsertElements>(form =>
            {
                // Registered inside the first handler, before buttonAdd is clicked, since that
                // click is what opens the family browser.
                Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Forms.CategoryBrowserForm>(browser =>
                {
                    TreeView families = browser.Controls.Find("familyTree", true).OfType<TreeView>().First();
                    // Searches the whole family tree, nested nodes included; First throws if no
                    // node reads Radiator.
                    families.SelectedNode = Flatten(families.Nodes).First(n => n.Text == "Radiator");
                    browser.Controls.Find("buttonOK", true).OfType<Button>().First().PerformClick();
                });
                form.Controls.Find("buttonAdd", true).OfType<Button>().First().PerformClick();
                // The callback sees the dialog after the type was added and before it is
                // confirmed.
                if (added != null)
                    added(form);
                form.Controls.Find("buttonOK", true).OfType<Button>().First().PerformClick();
            });
        }

        /// <summary>
        /// Shared by all three radiator types of RadiatorInSpace; being a constant itself, it can
        /// be joined into that constant model.
        /// </summary>
        private const string RadiatorRating = @"<Parameter name=""Temperature-Values"" storage=""String"">75;65;20</Parameter>"
            + @"<Parameter name=""Factor"" storage=""Double"">1</Parameter><Parameter name=""n"" storage=""Double"">1.3</Parameter>";

        // A room (40) and its space (10), whose heat load is 1500 W (internal units), hold a radiator (30) of the
        // 800 W type; the family's next types give 1600 W and 2700 W at the space's 20 °C.
        private const string RadiatorInSpace = @"<Model title=""Heating"" units=""METRIC"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""13"" class=""Family"" name=""Panel Radiator"" category=""OST_MechanicalEquipment""/>
  <Element id=""21"" class=""FamilySymbol"" name=""Radiator 600"" category=""OST_MechanicalEquipment"" family=""13""><Parameter name=""Power"" storage=""Double"" type=""HVACPower"">8611.1</Parameter>" + RadiatorRating + @"</Element>
  <Element id=""22"" class=""FamilySymbol"" name=""Radiator 1200"" category=""OST_MechanicalEquipment"" family=""13""><Parameter name=""Power"" storage=""Double"" type=""HVACPower"">17222.3</Parameter>" + RadiatorRating + @"</Element>
  <Element id=""23"" class=""FamilySymbol"" name=""Radiator 2000"" category=""OST_MechanicalEquipment"" family=""13""><Parameter name=""Power"" storage=""Double"" type=""HVACPower"">29062.6</Parameter>" + RadiatorRating + @"</Element>
  <Element id=""10"" class=""Mechanical.Space"" name=""Office"" category=""OST_MEPSpaces"" level=""1"">
    <Location point=""5,5,0""/>
    <Parameter name=""Number"" builtin=""ROOM_NUMBER"" storage=""String"">1</Parameter>
    <Parameter name=""Design Heating Load"" builtin=""ROOM_DESIGN_HEATING_LOAD_PARAM"" storage=""Double"" type=""HVACHeatingLoad"">16145.9</Parameter>
    <Parameter name=""θit"" storage=""Double"" type=""Temperature"">293.15</Parameter>
    <Boundary><Segment curve=""0,0,0;10,0,0""/><Segment curve=""10,0,0;10,10,0""/><Segment curve=""10,10,0;0,10,0""/><Segment curve=""0,10,0;0,0,0""/></Boundary>
  </Element>
  <Element id=""40"" class=""Architecture.Room"" name=""Office"" category=""OST_Rooms"" level=""1"">
    <Location point=""5,5,0""/>
    <Parameter name=""Number"" builtin=""ROOM_NUMBER"" storage=""String"">1</Parameter>
    <Boundary><Segment curve=""0,0,0;10,0,0""/><Segment curve=""10,0,0;10,10,0""/><Segment curve=""10,10,0;0,10,0""/><Segment curve=""0,10,0;0,0,0""/></Boundary>
  </Element>
  <Element id=""30"" class=""FamilyInstance"" name=""Radiator 600"" category=""OST_MechanicalEquipment"" type=""21"" level=""1"">
    <Location point=""5,9,1""/>
    <Parameter name=""Factor TC"" storage=""Double"">1</Parameter>
    <Parameter name=""Size Lock"" storage=""Integer"" type=""YesNo"">0</Parameter>
    <Parameter name=""kv"" storage=""Double"">0.5</Parameter>
    <Parameter name=""Flow"" storage=""Double"" type=""PipingFlow"">0</Parameter>
    <Parameter name=""Power Calculated"" storage=""Double"" type=""HVACPower"">0</Parameter>
    <Parameter name=""Pressure Drop R"" storage=""Double"" type=""PipingPressure"">0</Parameter>
    <Parameter name=""Pressure Drop V"" storage=""Double"" type=""PipingPressure"">0</Parameter>
  </Element>
</Model>";

        [Fact]
        public void UpdateRadiatorsEndsWithItsProgressWindowHidden()
        {
            // Only the room 40 is selected; the heat load sits on the space 10, which has the same
            // number and boundary, and the radiator 30 lies inside both. Stored powers are watts
            // times about 10.764: 8611.1 for the 800 W type, 16145.9 for the 1500 W load.
            string output = BidHost.Run(RadiatorInSpace, "CommandUpdateRadiators", 0, "--select", "40");
            Assert.Contains("Result: Succeeded", output);
            // Checked after the run returns: the progress window must be hidden by then.
            Assert.False(Ac.Gui.Forms.Progress.IsShown);
            // 1500 W less the 60 W a room is reduced by needs the 1600 W type; its flow is 1600 W / (1.163 * 10 K) / 3600 l/s.
            Assert.Contains("changed 30 Type: \"21\" -> \"22\"", output);
            // Reads the written flow from the log; a missing change line leaves an empty capture,
            // and the parse throws.
            double flow = double.Parse(Regex.Match(output, "changed 30 Flow: \"0\" -> \"([^\"]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // 1600 / 11.63 / 3600 is about 0.038215 l/s. Dividing by 28.316846592, the litres in a
            // cubic foot, gives about 0.0013496, the value the host stores.
            Assert.Equal(1600 / (1.163 * 10) / 3600 / 28.316846592, flow, 6);
            // Its valve (kv 0.5) drops (q/kv)² bar, q being the flow in m³/h (l/s · 3.6); stored in Pa · 0.3048.
            double pressureDropV = double.Parse(Regex.Match(output, "changed 30 Pressure Drop V: \"0\" -> \"([^\"]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // Multiplying back by 28.316846592 and by 3.6 gives about 0.13757 m³/h. Divided by kv
            // 0.5 and squared, that is about 0.07571 bar, or about 7571 Pa, compared to one
            // decimal place with the stored value divided by 0.3048.
            Assert.Equal(System.Math.Pow(flow * 28.316846592 * 3.6 / 0.5, 2) * 100000, pressureDropV / 0.3048, 1);
        }

        /// <summary>
        /// Yields each node, then all of its children recursively, before the next sibling; the
        /// tree is walked lazily as the caller enumerates.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode c in Flatten(n.Nodes))
                    yield return c;
            }
        }
    }
}
