/*
 * Builds two list boxes with add and remove buttons between them; each button moves the selected
 * object from one list to the end of the other.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses
{
    /// <summary>
    /// Two lists, the available items and the chosen ones, with buttons that move items between
    /// them.
    /// </summary>
    public class MyListBoxCollector : UserControl
    {
        internal ListBox ListBoxAll;
        internal ListBox ListBoxSelected;
        internal Button ButtonAdd;
        internal Button ButtonRemove;

        public MyListBoxCollector()
        {
            ListBoxAll = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false };
            ListBoxSelected = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            ButtonAdd = new Button { Text = ">", Dock = DockStyle.Top };
            ButtonRemove = new Button { Text = "<", Dock = DockStyle.Top };
            var buttons = new Panel { Dock = DockStyle.Left, Width = 40 };
            buttons.Controls.Add(ButtonRemove);
            buttons.Controls.Add(ButtonAdd);
            // Docking starts from the last added control. ListBoxAll takes the left edge first,
            // the button panel sits to its right, and ListBoxSelected fills the rest. In the same
            // way ButtonAdd is docked above ButtonRemove.
            Controls.Add(ListBoxSelected);
            Controls.Add(buttons);
            Controls.Add(ListBoxAll);
            ButtonAdd.Click += (s, e) => Move(ListBoxAll, ListBoxSelected);
            ButtonRemove.Click += (s, e) => Move(ListBoxSelected, ListBoxAll);
        }

        private static void Move(ListBox from, ListBox to)
        {
            // With no selection nothing happens. The same object is removed and added, so it keeps
            // its text and lands at the end of the target list.
            object item = from.SelectedItem;
            if (item == null)
                return;
            from.Items.Remove(item);
            to.Items.Add(item);
        }
    }
}
