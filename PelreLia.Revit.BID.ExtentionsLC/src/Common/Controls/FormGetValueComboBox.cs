using System;
using System.Globalization;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Asks for a value of a given type together with a choice from a list (the caller fills
    /// comboBoxValues and reads its selection). With ForceTextNotNull set, OK needs a non-empty
    /// value. The value is in ReturnValue.
    /// </summary>
    public partial class FormGetValueComboBox : Form
    {
        private readonly Type _valueType;

        public bool ForceTextNotNull { get; set; }

        public string ReturnValue { get; private set; }

        public FormGetValueComboBox(string caption, Type valueType)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            Text = caption;
            _valueType = valueType ?? typeof(string);
        }

        private bool IsValid(string text)
        {
            if (ForceTextNotNull && string.IsNullOrEmpty(text.Trim()))
            {
                return false;
            }
            Type type = Nullable.GetUnderlyingType(_valueType) ?? _valueType;
            if (type == typeof(string) || type == typeof(object))
            {
                return true;
            }
            try
            {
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
