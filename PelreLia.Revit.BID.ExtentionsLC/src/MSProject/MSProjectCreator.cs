/*
 * Builds the Project file in two steps: Create fills the task list in memory, and WriteToXML wraps
 * it in a Project element and saves it, so Create must run first. Create sorts the table's live
 * rows, then goes through them remembering the value last written at each grouping depth. It
 * writes a summary task only when that value changes, and one leaf task per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.MSProject
{
    /// <summary>
    /// Turns a table of elements into a Microsoft Project task list (MS Project XML): one summary
    /// task per value of each grouping field in turn (e.g. Level, then Category, then Family) and
    /// one task per row at the deepest level, with the row's Duration (hours) and Cost. A field
    /// "A+B" joins the values of columns A and B. Rows are ordered by BID_Phase, then by the
    /// grouping values.
    /// </summary>
    public class MSProjectCreator
    {
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/project";

        private readonly DataTable _table;
        private readonly string[] _groupingFields;
        /// <summary>
        /// Tasks in output order; a task's position plus one is its UID and ID, which is why Create
        /// clears the list before filling it.
        /// </summary>
        private readonly List<XElement> _tasks = new List<XElement>();

        public MSProjectCreator(DataTable table, string[] groupingFields)
        {
            _table = table;
            _groupingFields = groupingFields;
        }

        private string FieldValue(DataRow row, string field)
        {
            // Missing columns and empty values are dropped before joining, so for "Level+Room"
            // with Level "L1" and an empty Room the result is "L1"; a field naming no existing
            // column gives "".
            return string.Join(" ", field.Split('+')
                .Select(column => _table.Columns.Contains(column) ? Convert.ToString(row[column]) : "")
                .Where(value => !string.IsNullOrEmpty(value)));
        }

        private static double ToDouble(object value)
        {
            double result;
            // Text that does not parse in the current culture, including that of a null or DBNull
            // value, gives 0, so such a row gets zero duration or cost.
            return double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Any, CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        private static string Duration(double hours)
        {
            // Negative hours become 0, and whole days stay in the hour part: 25.5 hours gives
            // "PT25H30M0S".
            var span = TimeSpan.FromHours(Math.Max(0, hours));
            return "PT" + (int)span.TotalHours + "H" + span.Minutes + "M" + span.Seconds + "S";
        }

        private void AddTask(string name, int outlineLevel, bool summary, double hours, double cost, string notes)
        {
            int id = _tasks.Count + 1;
            var task = new XElement(Ns + "Task",
                new XElement(Ns + "UID", id),
                new XElement(Ns + "ID", id),
                new XElement(Ns + "Name", name),
                new XElement(Ns + "OutlineLevel", outlineLevel),
                new XElement(Ns + "Summary", summary ? 1 : 0));
            // Summary tasks get no duration, cost or notes; the hours and cost passed for them are
            // ignored.
            if (!summary)
            {
                // Cost is written as the value times 100, rounded, with invariant digits: 12.5
                // becomes "1250".
                task.Add(new XElement(Ns + "Duration", Duration(hours)),
                    new XElement(Ns + "DurationFormat", 5),
                    new XElement(Ns + "Cost", Math.Round(cost * 100).ToString(CultureInfo.InvariantCulture)));
                if (!string.IsNullOrEmpty(notes))
                    task.Add(new XElement(Ns + "Notes", notes));
            }
            _tasks.Add(task);
        }

        public void Create()
        {
            _tasks.Clear();
            // Deleted rows are skipped because reading their fields throws.
            IOrderedEnumerable<DataRow> ordered = _table.Rows.Cast<DataRow>()
                .Where(r => r.RowState != DataRowState.Deleted)
                .OrderBy(r => FieldValue(r, "BID_Phase"));
            foreach (string field in _groupingFields)
            {
                string groupingField = field;
                ordered = ordered.ThenBy(r => FieldValue(r, groupingField));
            }
            var rows = ordered.ToList();
            // At least one grouping field is needed: all but the last become summary levels and
            // the last names each leaf task.
            int depth = _groupingFields.Length - 1;
            var open = new string[depth];
            foreach (DataRow row in rows)
            {
                // A new value at a level clears all deeper slots, so the next deeper value opens a
                // summary even if it repeats. For fields Level, Category, Family and rows
                // (L1,Doors), (L1,Walls), (L2,Walls), the summaries are L1, Doors, Walls, L2,
                // Walls.
                for (int level = 0; level < depth; level++)
                {
                    string value = FieldValue(row, _groupingFields[level]);
                    if (open[level] == value)
                        continue;
                    AddTask(value, level + 1, true, 0, 0, null);
                    open[level] = value;
                    for (int deeper = level + 1; deeper < depth; deeper++)
                        open[deeper] = null;
                }
                string phase = FieldValue(row, "BID_Phase");
                // Unlike FieldValue, the row indexer needs the Duration and Cost columns to exist.
                AddTask(FieldValue(row, _groupingFields[depth]), depth + 1, false,
                    ToDouble(row["Duration"]), ToDouble(row["Cost"]), string.IsNullOrEmpty(phase) ? null : "BID_Phase: " + phase);
            }
        }

        public void WriteToXML(string path)
        {
            // The project is named after the file and starts today.
            var project = new XElement(Ns + "Project",
                new XElement(Ns + "Name", System.IO.Path.GetFileName(path)),
                new XElement(Ns + "StartDate", DateTime.Today.ToString("s", CultureInfo.InvariantCulture)),
                new XElement(Ns + "Tasks", _tasks));
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), project).Save(path);
        }
    }
}
