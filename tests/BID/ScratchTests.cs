using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using Xunit;
using Xunit.Abstractions;

namespace Tests.BID
{
    public class ScratchTests
    {
        private readonly ITestOutputHelper log;
        public ScratchTests(ITestOutputHelper log) { this.log = log; }

        private const string L = @"<Model title=""Browser"">
  <Element id=""1"" class=""Level"" name=""L1"" category=""OST_Levels""/>
  <Element id=""2"" class=""WallType"" name=""Wall"" category=""OST_Walls""><Layer function=""Structure"" width=""1""/></Element>
  <Element id=""3"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""0,0,0;10,0,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W1</Parameter>
  </Element>
  <Element id=""4"" class=""Wall"" name=""Wall"" category=""OST_Walls"" type=""2"" level=""1"">
    <Location curve=""10,0,0;10,10,0""/>
    <Parameter name=""Mark"" builtin=""ALL_MODEL_MARK"" storage=""String"">W2</Parameter>
  </Element>
</Model>";

        private static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem menuItem in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = menuItem.Name == name ? menuItem : Find(menuItem.DropDownItems, name);
                if (found != null) return found;
            }
            return null;
        }
        [Fact]
        public void Try()
        {
            string item = Environment.GetEnvironmentVariable("SCRATCH_ITEM") ?? "menuItemDisallowWallJoinsAtEndOnlyIntersections";
            string saved = Path.Combine(Path.GetTempPath(), "scratch-saved.xml");
            Dialogs.WhenShown<MODIFY2_TEST>(form =>
            {
                try {
                DataGridView grid = form.elementBrowser.bidBrowser.dataGridView;
                grid.CurrentCell = grid.Rows[0].Cells["Mark"];
                grid.SelectAll();
                ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
                if (Environment.GetEnvironmentVariable("SCRATCH_EDIT") != null) { grid.CurrentCell = grid.Rows[0].Cells["Mark"]; grid.BeginEdit(true); log.WriteLine("editing " + grid.IsCurrentCellInEditMode); }
                menu.Show(grid, 1, 1);
                menu.Close();
                if (Environment.GetEnvironmentVariable("SCRATCH_EDIT") != null) { 
                  Dialogs.WhenShown<FormGetValue>(f => { f.Controls.Find("tbValue", true).Single().Text = "X9"; ((Button)f.Controls.Find("buttonOK", true).Single()).PerformClick(); }); }
                foreach (string it in item.Split('+')) {
                ToolStripMenuItem mi = Find(menu.Items, it);
                log.WriteLine(it + " visible " + mi.Visible + " avail " + mi.Available + " owner " + mi.OwnerItem + " text " + mi.Text);
                mi.PerformClick();
                log.WriteLine(string.Join(" | ", ((System.Data.DataTable)grid.DataSource).Rows.Cast<System.Data.DataRow>().Select(r => r["Mark"])));
                }
                } catch (Exception e) { log.WriteLine(e.ToString()); }
                form.buttonOK.PerformClick();
            });
            string output = BidHost.Run(L, "CommandElementBrowser", 0, new[]{"--select", "3,4", "--save", saved}.Concat((Environment.GetEnvironmentVariable("SCRATCH_ARGS") ?? "").Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries)).ToArray());
            log.WriteLine(output);
            log.WriteLine(File.ReadAllText(saved));
        }
    }
}
