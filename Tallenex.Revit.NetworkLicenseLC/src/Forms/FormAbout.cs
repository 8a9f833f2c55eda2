/*
 * Fills the About labels once, at construction, from the component's display name, this assembly's
 * version and the licence path stored at that moment.
 */
using System.Windows.Forms;
using Tallenex.Products;
using Tallenex.Revit.NetworkLicenseLC.Classes;

namespace Tallenex.Revit.NetworkLicenseLC.Forms
{
    /// <summary>
    /// The product, its version and the licence file it uses.
    /// </summary>
    public partial class FormAbout : Form
    {
        public FormAbout()
        {
            InitializeComponent();
            this.Text = CurrentComponent.Component.DisplayName;
            this.labelProduct.Text = CurrentComponent.Component.DisplayName;
            this.labelVersion.Text = "Version " + typeof(FormAbout).Assembly.GetName().Version;
            this.labelLicensePath.Text = "Licence file: " + NetworkLicenseManager.LicensePath;
        }
    }
}
