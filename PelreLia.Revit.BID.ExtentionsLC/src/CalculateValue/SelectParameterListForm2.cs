using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.CalculateValue
{
    /// <summary>
    /// Lets the user pick one name of a list. After OK, SelectedId is the index of the picked name
    /// in the given list (-1 when none).
    /// </summary>
    public partial class SelectParameterListForm2 : Form
    {
        public int SelectedId { get; private set; }

        public SelectParameterListForm2(List<string> names, string caption)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            Text = caption;
            SelectedId = -1;
            foreach (string name in names)
            {
                listBoxParameters.Items.Add(name);
            }
        }

        private void Accept()
        {
            if (listBoxParameters.SelectedIndex < 0)
            {
                return;
            }
            SelectedId = listBoxParameters.SelectedIndex;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Accept();
        }

        private void listBoxParameters_DoubleClick(object sender, EventArgs e)
        {
            Accept();
        }
    }
}
