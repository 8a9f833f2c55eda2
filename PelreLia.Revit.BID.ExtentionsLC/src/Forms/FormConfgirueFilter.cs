/*
 * Lets the user check and reorder a filter's fields and check its groups, then gives both lists to
 * the filter to save. The constructor puts previously selected fields first, checked, then the
 * remaining fields unchecked; groups keep the filter's order and are checked if they were
 * selected. Up and Down move one selected field a place, and OK passes both list views to
 * SerializeSelected before closing.
 */
using System;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Chooses and orders the fields of a filter (the grouping of the browser tree, or the sort
    /// keys of the grid) and its field groups. The checked fields, in the order shown, are saved
    /// as the filter's selection on OK (ElementFilter.SerializeSelected), where the caller reads
    /// them back.
    /// </summary>
    public partial class FormConfgirueFilter : Form
    {
        private readonly ElementFilter _filter;

        public FormConfgirueFilter(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            // Assigned after localization, so the caller's caption is the title that stays.
            Text = caption;
            _filter = filter;

            // The selected fields come first, in their saved order, then the others.
            if (filterSelected != null && filterSelected.Fields != null)
            {
                foreach (string name in filterSelected.Fields)
                {
                    Field field = filter.GetField(name);
                    // Saved names with no matching field in the filter are skipped.
                    if (field != null)
                    {
                        AddItem(listViewFields, field.Name, GetCaption(field.Caption, field.mlCode, field.Name), true);
                    }
                }
            }
            if (filter.Fields != null)
            {
                foreach (Field field in filter.Fields)
                {
                    // Items are keyed by field name (set in AddItem), so fields already added as
                    // selected are not added again.
                    if (!listViewFields.Items.ContainsKey(field.Name))
                    {
                        AddItem(listViewFields, field.Name, GetCaption(field.Caption, field.mlCode, field.Name), false);
                    }
                }
            }
            if (filter.Groups != null)
            {
                foreach (Group group in filter.Groups)
                {
                    bool selected = filterSelected != null && filterSelected.Groups != null && filterSelected.Groups.Contains(group.Name);
                    AddItem(listViewGroups, group.Name, GetCaption(null, group.mlCode, group.Name), selected);
                }
            }
        }

        /// <summary>
        /// Falls back from explicit caption to the localized mlCode string to the raw name; with
        /// caption and mlCode both empty, the name is shown.
        /// </summary>
        private static string GetCaption(string caption, string mlCode, string name)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                return caption;
            }
            if (!string.IsNullOrEmpty(mlCode))
            {
                return Ac.Mui.Localization.GetString(mlCode);
            }
            return name;
        }

        private static void AddItem(ListView listView, string name, string caption, bool isChecked)
        {
            ListViewItem item = new ListViewItem(caption);
            // Name serves the key lookup in the constructor; the caption is only the shown text.
            item.Name = name;
            item.Tag = name;
            item.Checked = isChecked;
            listView.Items.Add(item);
        }

        /// <summary>
        /// Step -1 moves up, +1 down; with three items, moving index 0 up gives -1 and moving index
        /// 2 down gives 3, and both are ignored.
        /// </summary>
        private void MoveSelectedField(int step)
        {
            if (listViewFields.SelectedItems.Count != 1)
            {
                return;
            }
            ListViewItem item = listViewFields.SelectedItems[0];
            int index = item.Index + step;
            if (index < 0 || index >= listViewFields.Items.Count)
            {
                return;
            }
            listViewFields.Items.Remove(item);
            listViewFields.Items.Insert(index, item);
            // Reselecting keeps the same item targeted for repeated clicks.
            item.Selected = true;
            item.EnsureVisible();
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            MoveSelectedField(-1);
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            MoveSelectedField(1);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Saving happens only here; Cancel closes through its designer DialogResult without
            // saving.
            _filter.SerializeSelected(listViewFields, listViewGroups);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
