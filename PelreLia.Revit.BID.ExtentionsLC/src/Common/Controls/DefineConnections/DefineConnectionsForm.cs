using System;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DefineConnections
{
    /// <summary>
    /// Asks how slab loads are put onto the selected supports: the standard the loads follow and
    /// whether the beam and slab work together.
    /// </summary>
    public partial class DefineConnectionsForm : Form
    {
        public DefineConnectionsForm(string caption)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(caption))
                Text = caption;
            cbAccordingTo.DataSource = new[] { "EN 1990" };
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
