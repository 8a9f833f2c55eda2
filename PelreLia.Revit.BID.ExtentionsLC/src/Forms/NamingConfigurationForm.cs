using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Asks for the naming of new types: base name, separator and first suffix (a new type is
    /// named name + separator + suffix). For windows and doors the naming is stored in the
    /// category's TypeNamingXML file, which the replacement commands read.
    /// </summary>
    public partial class NamingConfigurationForm : Form
    {
        private int _categoryId;

        /// <summary>
        /// The naming confirmed with OK; null when the dialog was cancelled.
        /// </summary>
        public NewTypeNaming ntnReturn;

        public NamingConfigurationForm()
        {
            InitializeComponent();
            if (!this.DesignMode) Ac.Mui.Localization.SetControlsText(this);
        }

        /// <summary>
        /// Shows the stored naming of the category, or else name as the base name.
        /// </summary>
        public void Initialize(string name, FamilySymbol fs, int categoryId)
        {
            _categoryId = categoryId;
            NewTypeNaming stored = null;
            string file = GetNamingFile();
            if (file != null)
                stored = ApplicationData.DeserializeXml(typeof(NewTypeNaming), file, true) as NewTypeNaming;
            if (stored != null && stored.Name != TypeNamingXML.DefaultString)
            {
                textBoxName.Text = stored.Name;
                textBoxSeparator.Text = stored.Separator;
                textBoxSuffix.Text = stored.Suffix;
            }
            else
            {
                textBoxName.Text = name;
                textBoxSeparator.Text = "_";
                textBoxSuffix.Text = "a";
            }
            if (fs != null)
                this.Text = this.Text + " - " + fs.Family.Name;
        }

        private string GetNamingFile()
        {
            if (_categoryId == (int)BuiltInCategory.OST_Windows)
                return TypeNamingXML.WindowsTypeNamingFile;
            if (_categoryId == (int)BuiltInCategory.OST_Doors)
                return TypeNamingXML.DoorsTypeNamingFile;
            return null;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            labelExample.Text = textBoxName.Text + textBoxSeparator.Text + textBoxSuffix.Text;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBoxName.Text))
            {
                MessageBoxUtilities.ShowMessage("messageTypeNameIsEmpty", MessageBoxIcon.Warning);
                return;
            }
            ntnReturn = new NewTypeNaming(textBoxName.Text, textBoxSeparator.Text, textBoxSuffix.Text);
            string file = GetNamingFile();
            if (file != null)
                ApplicationData.SerializeXml(ntnReturn, file);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
