using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Lets the user pick one entry of a list of named values. After OK, SelectedId is the value
    /// of the picked entry (which may itself be null).
    /// </summary>
    public partial class FormListSelector : Form
    {
        private readonly List<KeyValuePair<string, object>> _items;

        public object SelectedId { get; private set; }

        public FormListSelector(List<KeyValuePair<string, object>> items)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            _items = items;
            foreach (KeyValuePair<string, object> item in _items)
            {
                listBoxItems.Items.Add(item.Key);
            }
            if (listBoxItems.Items.Count > 0)
            {
                listBoxItems.SelectedIndex = 0;
            }
        }

        private void Accept()
        {
            if (listBoxItems.SelectedIndex < 0)
            {
                return;
            }
            SelectedId = _items[listBoxItems.SelectedIndex].Value;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Accept();
        }

        private void listBoxItems_DoubleClick(object sender, EventArgs e)
        {
            Accept();
        }
    }
}
