using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.CalculateValue
{
    /// <summary>
    /// Evaluates a formula over named fields for every row: values[f][r] is the value of field f
    /// in row r. A field is written in the formula as [Name] (or as Name when it has no blanks);
    /// text values are compared and joined as text. The formula language is that of
    /// DataColumn.Expression (+ - * / %, comparisons, IIF, LEN, SUBSTRING, ...). The results, one
    /// a row and of the kind the target parameter stores, are in SelectedCalculatedValues.
    /// </summary>
    public partial class CalculateValue : Form
    {
        public List<object> SelectedCalculatedValues = new List<object>();

        private readonly List<string> _fieldNames;
        private readonly List<List<object>> _values;
        private readonly StorageType _storageType;

        public CalculateValue(IEnumerable<KeyValuePair<string, object>> fields, List<List<object>> values, StorageType storageType)
        {
            InitializeComponent();
            _fieldNames = fields.Select(f => f.Key).ToList();
            _values = values ?? new List<List<object>>();
            _storageType = storageType;
            foreach (string name in _fieldNames)
            {
                listBoxParameters.Items.Add(name);
            }
        }

        /// <summary>
        /// Evaluates the formula for every row; a row whose formula fails gives null.
        /// </summary>
        public void Calculate()
        {
            SelectedCalculatedValues = new List<object>();
            int rowCount = _values.Count == 0 ? 0 : _values.Max(v => v == null ? 0 : v.Count);
            if (_fieldNames.Count == 0)
            {
                rowCount = 1;
            }
            for (int row = 0; row < rowCount; row++)
            {
                object result;
                try
                {
                    result = ToStorageType(new DataTable().Compute(Substitute(TextBoxParametersCalculateFormula.Text, row), null));
                }
                catch (Exception)
                {
                    result = null;
                }
                SelectedCalculatedValues.Add(result);
            }
        }

        private string Substitute(string formula, int row)
        {
            // Longest names first, so a name that is part of another is not replaced inside it.
            foreach (int field in Enumerable.Range(0, _fieldNames.Count).OrderByDescending(i => _fieldNames[i].Length))
            {
                string name = _fieldNames[field];
                object value = field < _values.Count && _values[field] != null && row < _values[field].Count ? _values[field][row] : null;
                string literal = ToLiteral(value);
                formula = formula.Replace("[" + name + "]", literal);
                if (Regex.IsMatch(name, @"^\w+$"))
                {
                    formula = Regex.Replace(formula, @"(?<![\w'])" + Regex.Escape(name) + @"(?![\w'])", literal);
                }
            }
            return formula;
        }

        private static string ToLiteral(object value)
        {
            if (value == null || value is DBNull)
            {
                return "0";
            }
            if (value is double || value is float || value is decimal || value is int || value is long || value is short)
            {
                return Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            string text = value.ToString();
            if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
            {
                text = text.Substring(1, text.Length - 2);
            }
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                return number.ToString("R", CultureInfo.InvariantCulture);
            }
            return "'" + text.Replace("'", "''") + "'";
        }

        private object ToStorageType(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            switch (_storageType)
            {
                case StorageType.Double:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return Convert.ToInt32(Math.Round(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                default:
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        private void ShowResults()
        {
            DataTable table = new DataTable();
            table.Columns.Add("#", typeof(int));
            table.Columns.Add("Value");
            for (int i = 0; i < SelectedCalculatedValues.Count; i++)
            {
                table.Rows.Add(i + 1, SelectedCalculatedValues[i]);
            }
            dataGridResults.DataSource = table;
        }

        private void listBoxParameters_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxParameters.SelectedItem != null)
            {
                TextBoxParametersCalculateFormula.SelectedText = "[" + listBoxParameters.SelectedItem + "]";
                TextBoxParametersCalculateFormula.Focus();
            }
        }

        private void buttonCalculate_Click(object sender, EventArgs e)
        {
            Calculate();
            ShowResults();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Calculate();
            if (SelectedCalculatedValues.Any(v => v == null))
            {
                ShowResults();
                MessageBox.Show("The formula cannot be calculated for every row.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
