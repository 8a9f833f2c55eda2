using System;
using System.Windows.Forms;
using Tallenex.Products;

namespace Tallenex.Revit.NetworkLicenseLC.Forms
{
    /// <summary>
    /// Asks for the shared licence file. Only its folder counts: the file name always comes from the
    /// package name (see UserLicence.LicensePath).
    /// </summary>
    public partial class FormLicenseFileLocation : Form
    {
        public FormLicenseFileLocation(string licensePath)
        {
            InitializeComponent();
            this.Text = CurrentComponent.Component.DisplayName;
            this.textBoxLicensePath.Text = licensePath;
        }

        public string LicensePath
        {
            get { return this.textBoxLicensePath.Text.Trim(); }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Licence file (*.lic)|*.lic";
                dialog.CheckFileExists = false;
                dialog.FileName = this.LicensePath;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxLicensePath.Text = dialog.FileName;
                }
            }
        }
    }
}
