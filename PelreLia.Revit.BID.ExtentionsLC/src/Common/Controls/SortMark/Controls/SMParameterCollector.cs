/*
 * Lets the user build an ordered list of sort-mark parameters from an available set. Both list
 * boxes are rebuilt from the two SMParameters collections after every change: the available list
 * shows entries that are not selected, and the selected list shows entries in collection order.
 * Add, remove and the up/down moves edit the selected collection itself, then refresh the lists
 * and raise ParametersChanged, so a handler sees the new state. Setting either collection also
 * refreshes, so AllParameters and SelectedParameters can be set in any order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    /// <summary>
    /// Picks an ordered list of sort-mark parameters out of the available ones. The selected list
    /// given in is edited in place, so the configuration that owns it follows every change.
    /// </summary>
    public partial class SMParameterCollector : UserControl
    {
        public delegate void ParametersChangedEventHandler();

        public event ParametersChangedEventHandler ParametersChanged;

        private SMParameters _allParameters = new SMParameters();
        private SMParameters _selectedParameters = new SMParameters();
        /// <summary>
        /// Backing value for HaveToleration. It is false until set, so the constructor's call to
        /// SetHaveToleration starts with the tolerance box hidden.
        /// </summary>
        private bool _haveToleration;

        public SMParameterCollector()
        {
            InitializeComponent();
            SetHaveToleration();
        }

        /// <summary>
        /// Sorts the available list by display name.
        /// </summary>
        public bool Sorted
        {
            get { return listBoxAll.Sorted; }
            set { listBoxAll.Sorted = value; }
        }

        /// <summary>
        /// Shows the tolerance box used for sorting along model lines.
        /// </summary>
        public bool HaveToleration
        {
            get { return _haveToleration; }
            set
            {
                _haveToleration = value;
                SetHaveToleration();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters AllParameters
        {
            get { return _allParameters; }
            set
            {
                // A null value becomes an empty set, so RefreshLists and the buttons never meet a
                // null collection.
                _allParameters = value ?? new SMParameters();
                RefreshLists();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters SelectedParameters
        {
            get { return _selectedParameters; }
            set
            {
                // The reference is kept, not copied, so add, remove and move change the caller's
                // collection directly.
                _selectedParameters = value ?? new SMParameters();
                RefreshLists();
            }
        }

        private void SetHaveToleration()
        {
            labelTolerance.Visible = _haveToleration;
            tbTolerance.Visible = _haveToleration;
        }

        private void RefreshLists()
        {
            listBoxAll.Items.Clear();
            listBoxSelected.Items.Clear();
            // An available parameter that is already selected is left out, so it shows only in the
            // selected list; null entries are skipped in both loops.
            foreach (SMParameter item in _allParameters)
                if (item != null && !_selectedParameters.Contains(item))
                    listBoxAll.Items.Add(item.ToListBoxItem());
            foreach (SMParameter item in _selectedParameters)
                if (item != null)
                    listBoxSelected.Items.Add(item.ToListBoxItem());
        }

        private void OnParametersChanged()
        {
            if (ParametersChanged != null)
                ParametersChanged();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            var item = listBoxAll.SelectedItem as HellperClasses.MyListBoxItem;
            if (item == null)
                return;
            // The list item's key is the parameter itself; AddIfNotContains skips a parameter that
            // is already selected.
            _selectedParameters.AddIfNotContains(item.Key as SMParameter);
            RefreshLists();
            OnParametersChanged();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            var item = listBoxSelected.SelectedItem as HellperClasses.MyListBoxItem;
            if (item == null)
                return;
            _selectedParameters.Remove(item.Key as SMParameter);
            RefreshLists();
            OnParametersChanged();
        }

        private void Move(int step)
        {
            int index = listBoxSelected.SelectedIndex;
            int target = index + step;
            // Example: with three selected and the second highlighted, Move(-1) gives target 0 and
            // Move(1) gives target 2. No selection, moving the top item up, or moving the bottom
            // item down does nothing.
            if (index < 0 || target < 0 || target >= _selectedParameters.Count)
                return;
            SMParameter item = _selectedParameters[index];
            _selectedParameters.RemoveAt(index);
            _selectedParameters.Insert(target, item);
            RefreshLists();
            // RefreshLists clears the list box and its selection, so the moved item is selected
            // again at its new place and repeated clicks keep moving it.
            listBoxSelected.SelectedIndex = target;
            OnParametersChanged();
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            Move(-1);
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            Move(1);
        }
    }
}
