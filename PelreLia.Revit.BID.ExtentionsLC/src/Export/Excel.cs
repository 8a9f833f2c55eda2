using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
    /// <summary>
    /// Export of a table to a file that Excel opens: the user picks the file, the table is
    /// written as comma separated values (the culture's list separator, UTF-8), and the file is
    /// opened with the program registered for it.
    /// </summary>
    public static class Excel
    {
        /// <summary>
        /// The visible columns (in display order, with their header texts) and the visible rows of
        /// the grid, as the grid shows them.
        /// </summary>
        public static void ExportToExcel(DataGridView dataGridView)
        {
            List<DataGridViewColumn> columns = dataGridView.Columns.Cast<DataGridViewColumn>()
                .Where(x => x.Visible).OrderBy(x => x.DisplayIndex).ToList();
            var rows = new List<List<string>>();
            rows.Add(columns.Select(x => x.HeaderText).ToList());
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (row.Visible && !row.IsNewRow)
                {
                    rows.Add(columns.Select(x => Convert.ToString(row.Cells[x.Index].FormattedValue, CultureInfo.CurrentCulture)).ToList());
                }
            }
            Export(rows);
        }

        public static void ExportToExcel(DataTable dataTable)
        {
            var rows = new List<List<string>>();
            rows.Add(dataTable.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList());
            foreach (DataRow row in dataTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    rows.Add(row.ItemArray.Select(x => Convert.ToString(x, CultureInfo.CurrentCulture)).ToList());
                }
            }
            Export(rows);
        }

        private static void Export(List<List<string>> rows)
        {
            string fileName;
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV (*.csv)|*.csv";
                dialog.DefaultExt = "csv";
                dialog.AddExtension = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                fileName = dialog.FileName;
            }
            WriteCsv(rows, fileName, CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            try
            {
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception)
            {
                // No program is registered for the file; it is written all the same.
            }
        }

        internal static void WriteCsv(List<List<string>> rows, string fileName, string separator)
        {
            var text = new StringBuilder();
            foreach (List<string> row in rows)
            {
                text.AppendLine(string.Join(separator, row.Select(x => Quote(x ?? string.Empty, separator))));
            }
            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(true));
        }

        private static string Quote(string value, string separator)
        {
            if (value.Contains(separator) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
