/*
 * Holds one column's name, unit type name and units as public string fields.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ColumnInfo
    {
        public string ColumnName;
        public string UnitTypeName;
        public string Units;
        /// <summary>
        /// Leaves all three fields null until they are assigned.
        /// </summary>
        public ColumnInfo()
        { }

        public ColumnInfo(string columnName, string unitTypeName, string units)
        {
            ColumnName = columnName;
            UnitTypeName = unitTypeName;
            Units = units;
        }
    }
}
