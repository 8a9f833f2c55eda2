using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using Xunit;

namespace Tests.BID
{
    /// <summary>
    /// The grid jobs joined to the element browser's grid menu: the browser is opened through
    /// CommandElementBrowser, the rows are selected, the menu item is clicked and the browser is
    /// closed with OK.
    /// </summary>
    public class GridJobsTests
    {
        private const string Walls = @"<Model title=""Grid"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""/>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W1</Parameter>
  </Element>
</Model>";

        [Fact]
        public void CostReportPricesTheSelectedRowsByKeynote()
        {
            // The jobs folder sits in Libraries beside the BID assembly. It is created if absent,
            // so the test file can be written.
            string jobs = Path.Combine(Path.GetDirectoryName(typeof(BidBrowserModify2).Assembly.Location), "Libraries", "Jobs");
            Directory.CreateDirectory(jobs);
            // A jobs file of the test's own beside the shipped ones.
            string testJobs = Path.Combine(jobs, "test-jobs.xml");
            File.WriteAllText(testJobs, @"<Jobs><Job Keynote=""K1"" Description=""Wall job"" Unit=""Count"" HoursPerUnit=""1""><Resources><JobResource Group=""1"" UnitPrice=""10""/></Resources></Job></Jobs>");
            string report = Path.Combine(Path.GetTempPath(), "CostReport.html");
            // Deleted first, so the report read later can only come from this run.
            File.Delete(report);
            // An exception inside the handler is raised within the host run. It is kept here and
            // thrown after Run returns.
            Exception error = null;
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    // The keynote column is not among the default columns: it is added to the grid.
                    grid.Columns.Add("BID_Keynote", "BID_Keynote");
                    grid.Rows[0].Cells["BID_Keynote"].Value = "K1";
                    // Row 0 is made current and selected, so the report takes that row.
                    grid.CurrentCell = grid.Rows[0].Cells["Mark"];
                    grid.Rows[0].Selected = true;
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Cost report").PerformClick();
                }
                catch (Exception e)
                {
                    error = e;
                }
                // OK is clicked even after a failure, so the browser closes and Run does not
                // block.
                form.buttonOK.PerformClick();
            });
            try
            {
                string output = BidHost.Run(Walls, "CommandElementBrowser", 0, "--select", "3");
                // The host output becomes the message, with the handler's exception as the inner
                // one.
                if (error != null) throw new Exception(output, error);
                string html = File.ReadAllText(report);
                // The row is one element priced by count: 1 at 10 a unit.
                Assert.True(html.Contains("K1") && html.Contains("W1") && html.Contains("<th align=\"right\">10</th>"), html);
            }
            finally
            {
                // Only the test's own file goes. The folder and any shipped jobs stay.
                File.Delete(testJobs);
            }
        }

        [Fact]
        public void FormulaCalculatorStoresTheInputsAndWritesTheResult()
        {
            // The library's formula list: Result = A * 2, A typed in by the user and kept in the element's Result Formula.
            string library = Path.Combine(Path.GetDirectoryName(typeof(BidBrowserModify2).Assembly.Location), "Libraries");
            string file = Path.Combine(library, "FormulaCalculator.xml");
            // Kept so the finally block can put the library file back as it was.
            string shipped = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(library);
            File.WriteAllText(file, @"<FormulaCalculator><FormulaDataList><FormulaData>
  <ParameterName>Result</ParameterName><FormulaDataParameterName>Result Formula</FormulaDataParameterName><Formula>A*2</Formula>
  <NormativeData><NormativeDataItems><NormativeDataItem><Name>A</Name><Source>Constant</Source><CalculationUnit>-</CalculationUnit></NormativeDataItem></NormativeDataItems></NormativeData>
</FormulaData></FormulaDataList></FormulaCalculator>");
            string model = Walls.Replace("<Parameter name=\"Mark\"", "<Parameter name=\"Result\" storage=\"Double\">0</Parameter>\n    <Parameter name=\"Result Formula\" storage=\"String\"/>\n    <Parameter name=\"Mark\"");
            Exception error = null;
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    // The result column is not among the default columns: it is added to the grid.
                    grid.Columns.Add("Result", "Result");
                    grid.CurrentCell = grid.Rows[0].Cells["Result"];
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    // The items run in order: the first stores A in Result Formula, the second
                    // computes Result from the stored A.
                    foreach (string name in new[] { "miFormulaCalculatorSetNormatives", "miFormulaCalculatorCalculate" })
                    {
                        // A right-click on the grid names it the menu's source (Mono does it so), which
                        // the formula items read; Show alone does not.
                        typeof(ContextMenuStrip).GetMethod("SetSourceControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.Invoke(menu, new object[] { grid });
                        menu.Show(grid, 1, 1);
                        ToolStripItem item = menu.Items[name];
                        // Once the menu is shown, each item has to be available and carry a text
                        // other than its bare name.
                        Assert.True(item.Available && item.Text != name, name);
                        Dialogs.WhenShown<PelreLia.Revit.BID.ExtentionsLC.Common.Forms.FormShowData>(inputs =>
                        {
                            // Both items take the typed value. Worked numbers: A = 21, so Result =
                            // 21×2 = 42.
                            inputs.dataGrid.Rows[0].Cells["Value"].Value = 21.0;
                            inputs.buttonOK.PerformClick();
                        });
                        item.PerformClick();
                        // The menu is closed before the next item, so the next Show opens it
                        // afresh.
                        menu.Close();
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
                string output = BidHost.Run(model, "CommandElementBrowser", 0, "--select", "3");
                if (error != null) throw new Exception(output, error);
                Assert.True(output.Contains("changed 3 Result: \"0\" -> \"42\""), output);
            }
            finally
            {
                // The shipped file is restored, or the test's file is removed when none existed
                // before.
                if (shipped != null) File.WriteAllText(file, shipped); else File.Delete(file);
            }
        }

        [Fact]
        public void ExportToMSProjectWritesTheGridTableAsTasks()
        {
            // One second of slack, so a file written right at the start still counts as newer.
            DateTime start = DateTime.Now.AddSeconds(-1);
            Exception error = null;
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try
                {
                    DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                    DataTable table = (DataTable)grid.DataSource;
                    // The export reads these columns. Any that are missing are added as text
                    // columns to the bound table.
                    foreach (string column in new[] { "Category", "Family", "Type", "Duration", "Cost", "BID_Phase" })
                        if (!table.Columns.Contains(column)) table.Columns.Add(column);
                    table.Rows[0]["Duration"] = "2";
                    table.Rows[0]["Cost"] = "100";
                    table.Rows[0]["BID_Phase"] = "1";
                    ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                    try
                    {
                        menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Export to MS Project").PerformClick();
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // Neither WinProj nor Explorer is here to open the written file.
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                form.buttonOK.PerformClick();
            });
            string output = BidHost.Run(Walls, "CommandElementBrowser", 0, "--select", "3");
            if (error != null) throw new Exception(output, error);
            // Picks the newest temp .xml written since start that holds <Tasks>. Last throws when
            // there is none, which fails the test.
            FileInfo written = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.xml").Where(f => f.LastWriteTime >= start && File.ReadAllText(f.FullName).Contains("<Tasks>")).OrderBy(f => f.LastWriteTime).Last();
            string xml = File.ReadAllText(written.FullName);
            File.Delete(written.FullName);
            Assert.True(xml.Contains("L1") && xml.Contains("W1"), xml);
        }
    }
}
