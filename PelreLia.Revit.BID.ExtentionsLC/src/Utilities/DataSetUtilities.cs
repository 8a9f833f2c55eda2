/*
 * Helpers around ADO.NET DataSet, DataTable and DataView. They build RowFilter and Sort
 * expressions with bracketed column names and doubled single quotes, look up rows and single
 * values, compare table layouts and copy or move values between tables. Many helpers catch
 * exceptions, log some through DebugUtilities, and return a default such as "", null, 0 or false
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class DataSetUtilities
    {
        /// <summary>
        /// The indexers return null for an unknown table or column name, which makes the
        /// DataRelation constructor throw. The default constructor also adds a unique constraint on
        /// the parent column and a foreign key on the child column. Add therefore throws if parent
        /// values repeat or child values have no parent.
        /// </summary>
        public static void AddRelation(ref DataSet dsData, string relationName, string parentTableName, string parentColumnName, string childTableName, string childColumnName)
        {
            DataColumn parentColumn = dsData.Tables[parentTableName].Columns[parentColumnName];
            DataColumn childColumn = dsData.Tables[childTableName].Columns[childColumnName];
            DataRelation relation = new DataRelation(relationName, parentColumn, childColumn);
            dsData.Relations.Add(relation);
        }

        public static string GetString4RowFilter(List<BidBrowserTreeViewTag> list)
        {
            try
            {
                string filter = "";
                // Tags are read from last to first, so the first tag's clause ends up last.
                // Example: tags A=1 then B="x" give "[B]= 'x' AND [A]= 1".
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    BidBrowserTreeViewTag tag = list[i];
                    filter = filter + " AND " + GetString4RowFilter(tag.FieldName, tag.FieldValue);
                }
                // Drops the leading " AND ". An empty list leaves filter empty, Substring throws,
                // and the catch returns "".
                filter = filter.Substring(5);
                return filter;
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// The pairs come out in reverse list order. If a FieldValue is null, ToString throws and
        /// the pairs added so far are returned.
        /// </summary>
        public static List<KeyValue> GetKeyValueList4RowFilter(List<BidBrowserTreeViewTag> list)
        {
            List<KeyValue> result = new List<KeyValue>();
            try
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    BidBrowserTreeViewTag tag = list[i];
                    result.Add(new KeyValue(tag.FieldName, tag.FieldValue.ToString()));
                }
                return result;
            }
            catch
            {
            }
            return result;
        }

        public static List<KeyValue> GetKeyValueList4RowFilter(List<TreeViewTag> list)
        {
            List<KeyValue> result = new List<KeyValue>();
            try
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    TreeViewTag tag = list[i];
                    result.Add(new KeyValue(tag.FieldName, tag.FieldValue.ToString()));
                }
                return result;
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// DBNull and null become an "is null" test. Numbers go through the invariant culture so
        /// the decimal separator is always '.'. Any other type, such as float or short, yields "".
        /// </summary>
        public static string GetString4RowFilter(string field, object value)
        {
            if (value is DBNull || value == null)
            {
                return "[" + field + "] is null";
            }
            if (value is string)
            {
                return "[" + field + "]= '" + SqlEncode(value.ToString()) + "'";
            }
            if (value is double || value is int || value is bool || value is long || value is decimal)
            {
                return "[" + field + "]= " + SqlEncode(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (value is DateTime)
            {
                // Dates are written in the #MM/dd/yyyy HH:mm:ss# literal form that DataView
                // expressions expect, independent of the current culture.
                return "[" + field + "]= #" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }
            return "";
        }

        /// <summary>
        /// Doubling quotes keeps a value inside its quoted literal: "a'b" becomes "a''b", so the
        /// clause reads [Name]= 'a''b'. The argument must not be null.
        /// </summary>
        public static string SqlEncode(string str)
        {
            return str.Replace("'", "''");
        }

        public static string GetSortString4DataView(List<string> list)
        {
            string sort = "";
            try
            {
                foreach (string field in list)
                {
                    sort = sort + ", [" + field + "]";
                }
                // An empty list makes Substring throw, which is logged and gives string.Empty.
                // GetSortString returns null in that case instead.
                sort = sort.Substring(2);
                return sort;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("GetSortString4DataView(List<string> list) ", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Names are compared with == so the match is case-sensitive. Missing names are returned in
        /// list order, and a name given twice is reported twice.
        /// </summary>
        public static List<string> GetMissingColumns(DataTable dataTable, List<string> list)
        {
            List<string> missing = new List<string>();
            foreach (string name in list)
            {
                bool found = false;
                foreach (DataColumn column in dataTable.Columns)
                {
                    if (name == column.ColumnName)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    missing.Add(name);
                }
            }
            return missing;
        }

        public static void UpdateAllDoubleRows(ref DataTable dtFrom, ref DataTable dtTo, string sKeyColumn, string sReadColumn, string sWriteColumn, int iPrecision)
        {
            DataView view = dtTo.DefaultView;
            foreach (DataRow fromRow in dtFrom.Rows)
            {
                // The key goes in as column=value without brackets or quotes, e.g. key 42 on
                // column ID gives "ID=42".
                view.RowFilter = sKeyColumn + "=" + fromRow[sKeyColumn];
                foreach (DataRowView rowView in view)
                {
                    if (iPrecision < 0)
                    {
                        rowView.Row[sWriteColumn] = fromRow[sReadColumn];
                    }
                    else
                    {
                        // A negative iPrecision copies the raw value. Otherwise the value is
                        // printed and parsed back in the current culture, then rounded, e.g.
                        // 2.345678 at precision 2 becomes 2.35.
                        rowView.Row[sWriteColumn] = Math.Round(double.Parse(fromRow[sReadColumn].ToString()), iPrecision);
                    }
                }
            }
            // Clears the filter so dtTo's shared DefaultView is not left showing only the last
            // key's rows.
            view.RowFilter = "";
        }

        public static DataView GetDataView(DataTable dataTable, string fieldName, string fieldValue)
        {
            string filter = "[" + fieldName + "]='" + SqlEncode(fieldValue) + "'";
            // Matches by string comparison, and CurrentRows leaves out rows marked Deleted.
            return new DataView(dataTable, filter, "", DataViewRowState.CurrentRows);
        }

        public static object GetValueObject(DataTable dataTable, string fieldName, string fieldValue, string valueField)
        {
            try
            {
                DataView view = GetDataView(dataTable, fieldName, fieldValue);
                // Zero or several matching rows both give null, so a non-null result means the
                // value was unique.
                if (view.Count == 1)
                {
                    return view[0][valueField];
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// fieldValues must be at least as long as fieldNames. All clauses are joined with AND, and
        /// empty arrays make Substring(5) throw here without a catch.
        /// </summary>
        public static DataView GetDataView(DataTable dataTable, string[] fieldNames, string[] fieldValues)
        {
            string filter = "";
            for (int i = 0; i < fieldNames.Length; i++)
            {
                string fieldName = fieldNames[i];
                string fieldValue = fieldValues[i];
                filter = filter + " AND [" + fieldName + "]='" + SqlEncode(fieldValue) + "'";
            }
            filter = filter.Substring(5);
            return new DataView(dataTable, filter, "", DataViewRowState.CurrentRows);
        }

        public static bool GetValueBool(DataRow dataRow, string fieldName)
        {
            try
            {
                if (dataRow[fieldName] is DBNull)
                {
                    return false;
                }
                // A DBNull cell gives false, and a non-bool cell fails the cast, which is logged
                // and also gives false.
                return (bool)dataRow[fieldName];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueBool(DataRow dataRow, string fieldName)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Compares table name, column count, CaseSensitive and the presence of each column name of
        /// dataTable1 in dataTable2. Column types and order are not compared.
        /// </summary>
        public static bool CheckDataTableStructure(DataTable dataTable1, DataTable dataTable2)
        {
            try
            {
                if (dataTable1.TableName != dataTable2.TableName)
                {
                    return false;
                }
                if (dataTable1.Columns.Count != dataTable2.Columns.Count)
                {
                    return false;
                }
                if (dataTable1.CaseSensitive != dataTable2.CaseSensitive)
                {
                    return false;
                }
                foreach (DataColumn column in dataTable1.Columns)
                {
                    if (!dataTable2.Columns.Contains(column.ColumnName))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CheckDataTableStructure(DataTable dataTable1, DataTable dataTable2)  ", ex);
            }
            return false;
        }

        public static double GetValueDouble(DataRowView drv, string fieldName)
        {
            try
            {
                if (drv.Row[fieldName] is DBNull)
                {
                    return 0d;
                }
                return Convert.ToDouble(drv.Row[fieldName]);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0d;
        }

        public static DataTable GetDataTable4DataSource()
        {
            DataTable table = new DataTable();
            // Columns added by name alone are typed as string.
            table.Columns.Add("Value");
            table.Columns.Add("Display");
            return table;
        }

        /// <summary>
        /// Returns null, not "", when fields is empty. Example: A, B gives "[A], [B]".
        /// </summary>
        public static string GetSortString(IEnumerable<string> fields)
        {
            string sort = null;
            foreach (string field in fields)
            {
                if (string.IsNullOrEmpty(sort))
                {
                    sort = "[" + field + "]";
                }
                else
                {
                    sort = sort + ", [" + field + "]";
                }
            }
            return sort;
        }

        public static string GetStringValue(object value, string defaultValue = "")
        {
            if (value is DBNull)
            {
                return defaultValue;
            }
            // Only DBNull maps to defaultValue, so value must not be null.
            return value.ToString();
        }

        public static DataTable createFilterTable()
        {
            DataTable table = new DataTable("Filter");
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            return table;
        }

        /// <summary>
        /// Only columns that exist in both tables are copied. If the add fails, the source row is
        /// kept and not deleted.
        /// </summary>
        public static void MoveDataRow(ref DataRow oDataRow, ref DataTable dtTo)
        {
            // Values are copied by column name, so the column order of the two tables does not
            // matter.
            DataRow newRow = dtTo.NewRow();
            foreach (DataColumn column in oDataRow.Table.Columns)
            {
                string columnName = column.ColumnName;
                if (dtTo.Columns.Contains(columnName))
                {
                    newRow[columnName] = oDataRow[columnName];
                }
            }
            try
            {
                dtTo.Rows.Add(newRow);
            }
            catch
            {
                return;
            }
            try
            {
                // Deleting a row added since the last AcceptChanges removes it at once, and any
                // other row is only marked Deleted. Failures are swallowed, so the row can remain
                // in both tables.
                oDataRow.Delete();
            }
            catch
            {
            }
        }

        public static DataRow GetDataRow(DataTable dt, string fieldName, string fieldValue)
        {
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Cells are compared through ToString, so DBNull reads as "" and matches an
                    // empty fieldValue. The first match wins, and an unknown column is logged and
                    // gives null.
                    if (row[fieldName].ToString() == fieldValue)
                    {
                        return row;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
    }
}
