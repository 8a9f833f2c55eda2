/*
 * Adds a check for a column name in a DataColumnCollection that can match letter case exactly when
 * asked to.
 */
using System.Data;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public static partial class ExtensionMethods
    {
        public static bool Contains(this DataColumnCollection dcc, string columnName, bool caseSensitive)
        {
            if (caseSensitive)
            {
                // The == comparison is ordinal, so "Area" does not match "area" on this path.
                foreach (DataColumn dc in dcc)
                    if (dc.ColumnName == columnName)
                        return true;

                return false;
            }

            // DataColumnCollection.Contains ignores case, so this path finds "area" when the
            // column is named "Area".
            return dcc.Contains(columnName);
        }
    }
}
