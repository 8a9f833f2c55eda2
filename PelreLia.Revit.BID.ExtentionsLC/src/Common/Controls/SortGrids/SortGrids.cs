using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
    /// <summary>
    /// Renames the grids of a document: lists them in the Sort Grids dialog (name, orientation,
    /// end points) and, when the user confirms, gives each grid its new name.
    /// </summary>
    public class SortGrids
    {
        /// <summary>
        /// hideTrigger turns automatic sorting off for this run; caption replaces the dialog
        /// title when given. Returns true when grids were renamed.
        /// </summary>
        public static bool Sort(Document document, bool hideTrigger, string caption)
        {
            List<Grid> grids = new FilteredElementCollector(document).OfClass(typeof(Grid)).ToElements().OfType<Grid>().ToList();
            if (grids.Count == 0)
                return false;

            var dataSet = new DataSet();
            dataSet.Tables.Add(GetGridData(grids));

            var form = new FormSortGrids(dataSet);
            form.HideTriger = hideTrigger;
            form.Caption = caption;
            form.ShowDialog();
            if (!form.MarkNeed)
                return false;

            var newNames = new Dictionary<Grid, string>();
            foreach (DataRow row in form.dtGridData.Rows)
            {
                string newName = Convert.ToString(row["NewName"]).Trim();
                Grid grid = grids.FirstOrDefault(g => g.Id.IntegerValue == Convert.ToInt32(row["Id"]));
                if (grid != null && newName.Length > 0 && newName != grid.Name)
                    newNames[grid] = newName;
            }
            if (newNames.Count == 0)
                return false;

            using (var transaction = new Transaction(document, "Sort Grids"))
            {
                transaction.Start();
                try
                {
                    // Temporary names first, so that grids may swap names.
                    foreach (Grid grid in newNames.Keys)
                        grid.Name = grid.UniqueId;
                    foreach (KeyValuePair<Grid, string> item in newNames)
                        item.Key.Name = item.Value;
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" SortGrids.Sort ", ex);
                    transaction.RollBack();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The table the dialog expects ("dtGridData"): Id, Name, NewName, end points X0, Y0, X1,
        /// Y1, CurveType (Line or Arc) and Orientation (Horizontal, Vertical or Diagonal; empty for
        /// arcs).
        /// </summary>
        private static DataTable GetGridData(IEnumerable<Grid> grids)
        {
            var table = new DataTable("dtGridData");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("NewName", typeof(string));
            table.Columns.Add("X0", typeof(double));
            table.Columns.Add("Y0", typeof(double));
            table.Columns.Add("X1", typeof(double));
            table.Columns.Add("Y1", typeof(double));
            table.Columns.Add("CurveType", typeof(string));
            table.Columns.Add("Orientation", typeof(string));
            foreach (Grid grid in grids)
            {
                Curve curve = grid.Curve;
                if (curve == null)
                    continue;
                XYZ p0 = curve.GetEndPoint(0);
                XYZ p1 = curve.GetEndPoint(1);
                object orientation = DBNull.Value;
                string curveType = curve is Arc ? "Arc" : "Line";
                if (!(curve is Arc))
                {
                    if (Math.Abs(p0.Y - p1.Y) < 0.001)
                        orientation = "Horizontal";
                    else if (Math.Abs(p0.X - p1.X) < 0.001)
                        orientation = "Vertical";
                    else
                        orientation = "Diagonal";
                }
                table.Rows.Add(grid.Id.IntegerValue, grid.Name, "", p0.X, p0.Y, p1.X, p1.Y, curveType, orientation);
            }
            return table;
        }
    }
}
