/*
 * Validation runs in the current culture and unwraps nullable types. The constructors chain, so
 * every path runs InitializeComponent and the localization before the caption and label are set,
 * and the later settings win. Cancel closes through the designer's DialogResult without setting
 * ReturnValue, so it stays null.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Asks for one value: a new value for a grid cell (of the cell's type, starting from its
    /// value) or a value of a given type. OK is accepted only when the text converts to that type;
    /// the text is then in ReturnValue.
    /// </summary>
    public partial class FormGetValue : Form
    {
        private readonly Type _valueType;

        public string ReturnValue { get; private set; }

        public FormGetValue(string caption, Type valueType)
            : this(caption, valueType, null)
        {
        }

        public FormGetValue(string caption, Type valueType, string label)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            Text = caption;
            // A null type falls back to string, which IsValid accepts for any text.
            _valueType = valueType ?? typeof(string);
            if (label != null)
            {
                labelValue.Text = label;
            }
        }

        public FormGetValue(string caption, DataGridViewCell cell)
            : this(caption, cell.ValueType, cell.OwningColumn.HeaderText)
        {
            if (cell.Value != null && cell.Value != DBNull.Value)
            {
                // Null and DBNull cells leave the box empty. Other values are formatted in the
                // current culture, the same culture IsValid parses with, so an unchanged value
                // passes.
                SetDefaultValueString(Convert.ToString(cell.Value, CultureInfo.CurrentCulture));
            }
        }

        public void SetDefaultValueString(string value)
        {
            tbValue.Text = value;
            // Selecting the prefilled text lets typing replace it at once.
            tbValue.SelectAll();
        }

        private bool IsValid(string text)
        {
            // Example: for typeof(int?) the check uses int, so "12" passes and "abc" fails.
            Type type = Nullable.GetUnderlyingType(_valueType) ?? _valueType;
            if (type == typeof(string) || type == typeof(object))
            {
                return true;
            }
            try
            {
                // Only whether the conversion throws matters; the converted value is discarded.
                Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!IsValid(tbValue.Text))
            {
                MessageBox.Show(this, Ac.Mui.Localization.GetString("messageValueNotValid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbValue.Focus();
                return;
            }
            ReturnValue = tbValue.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
