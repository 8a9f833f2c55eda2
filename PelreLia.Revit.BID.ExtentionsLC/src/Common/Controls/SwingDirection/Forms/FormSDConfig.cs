/*
 * Dialog that edits the left and right marks and the inversed flag of a swing-direction
 * configuration. The constructor fills the fields from the configuration and the labels from the
 * run. OK trims the texts and writes them back into the same configuration object, while Cancel
 * leaves that object untouched. The caller reads DialogResult to tell the two apart.
 */
using System;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Forms
{
    /// <summary>
    /// Settings of the swing-direction (or flip) writer: the texts written for left and right,
    /// and whether the direction is inversed. OK copies them into the configuration given in.
    /// </summary>
    public partial class FormSDConfig : Form
    {
        private readonly SDConfig _config;
        private readonly bool _nameRequired;

        /// <summary>
        /// Read only in the Load handler, so it must be set before the form is shown to place it at
        /// the mouse.
        /// </summary>
        public bool SetFormLocationByMouse = false;

        public FormSDConfig(ref SDConfig config, bool isHostedRun, int elementCount, bool nameRequired)
        {
            InitializeComponent();
            _config = config;
            _nameRequired = nameRequired;
            // A hosted run shows the number of elements; any other run shows a localized text
            // meaning all elements.
            LabelElementsValue.Text = isHostedRun ? elementCount.ToString() : Ac.Mui.Localization.GetString("FormSortMark_LabelSortMarkElements_All");
            LabelParameterValue.Text = config.ParameterName;
            TextBoxMarkLeft.Text = config.MarkLeft;
            TextBoxMarkRight.Text = config.MarkRight;
            CheckBoxInversed.Checked = config.InversedSwingDirection;
        }

        private void FormSDConfig_Load(object sender, EventArgs e)
        {
            if (SetFormLocationByMouse)
                MyGUI.SetFormLocationByMouse(this);
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Only when nameRequired is set must both marks be non-empty after trimming. The
            // warning names the two fields, and the dialog stays open.
            if (_nameRequired && (string.IsNullOrEmpty(TextBoxMarkLeft.Text.Trim()) || string.IsNullOrEmpty(TextBoxMarkRight.Text.Trim())))
            {
                MessageBox.Show(LabelMarkLeft.Text + " / " + LabelMarkRight.Text, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _config.MarkLeft = TextBoxMarkLeft.Text.Trim();
            _config.MarkRight = TextBoxMarkRight.Text.Trim();
            _config.InversedSwingDirection = CheckBoxInversed.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
