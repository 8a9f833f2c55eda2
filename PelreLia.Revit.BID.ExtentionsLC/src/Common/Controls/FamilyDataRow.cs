using System.Collections.Generic;
using System.Globalization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// One line of a data file: its comma separated values, read by column name through the
    /// file's column index.
    /// </summary>
    public class FamilyDataRow
    {
        private readonly string[] _values;
        private readonly Dictionary<string, int> _parameterIndex;

        public FamilyDataRow(string[] values, Dictionary<string, int> parameterIndex)
        {
            _values = values;
            _parameterIndex = parameterIndex;
        }

        /// <summary>
        /// The text of the column; a column the line does not reach is empty.
        /// </summary>
        public string this[string name]
        {
            get
            {
                int index = _parameterIndex[name];
                return index < _values.Length ? _values[index].Trim() : string.Empty;
            }
        }

        /// <summary>
        /// Numbers are written with a decimal point, whatever the user's culture.
        /// </summary>
        public double GetAsDouble(string name)
        {
            return double.Parse(this[name], NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Yes/no values are written as 1 and 0.
        /// </summary>
        public bool GetAsBool(string name)
        {
            return this[name] == "1";
        }
    }
}
