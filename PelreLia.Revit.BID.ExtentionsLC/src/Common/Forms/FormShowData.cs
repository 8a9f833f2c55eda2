using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    /// <summary>
    /// Shows a table (or one of several grouped tables) in a grid and lets the user pick rows.
    /// OK closes with DialogResult.OK once the ShowDataOkValidator handlers agree; the chosen rows
    /// are read from dataGrid by the caller.
    /// </summary>
    public partial class FormShowData : Form
    {
        /// <summary>
        /// The tables shown one at a time, chosen by their key in the list above the grid.
        /// </summary>
        public Dictionary<string, DataTable> _groupedTabels;
        /// <summary>
        /// True once the form has been shown.
        /// </summary>
        public bool _isLoded;
        /// <summary>
        /// Place the form at the mouse position when it opens.
        /// </summary>
        public bool SetFormLocationByMouse = true;
        /// <summary>
        /// Set by a ShowDataOkValidator handler: false keeps the form open and shows
        /// OkValidationMessage.
        /// </summary>
        public bool OkValidated = true;
        public string OkValidationMessage;
        public ContextMenuStrip GridContextMenuStrip;

        /// <summary>
        /// Raised after the form is shown and the grid is filled (sender: the form).
        /// </summary>
        public event EventHandler ShowDataAfterShown;
        /// <summary>
        /// Raised when OK is pressed, before the form closes (sender: the form).
        /// </summary>
        public event EventHandler ShowDataOkValidator;
        /// <summary>
        /// Raised on a double click on a grid cell.
        /// </summary>
        public event DataGridViewCellEventHandler ShowDataCellDoubleClick;
        /// <summary>
        /// Raised when the shown rows change, so that the caller can write its own statistics into
        /// _msg; without a handler _msg shows the number of rows.
        /// </summary>
        public event EventHandler SetStatisticsEvent;

        private bool[] _visibleColumns;
        private int[] _columnWidths;
        private string[] _columnHeaders;
        private int _fillColumn = -1;
        private bool _fillLastColumn;
        private bool _closeOnDoubleClick;
        private bool _hasMessage;
        private string _searchText = "";
        private DateTime _lastKeyTime = DateTime.MinValue;

        public FormShowData()
        {
            InitializeComponent();
            this.buttonCancel.Click += (sender, e) => this.Close();
        }

        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode)
            : this()
        {
            this.Text = caption;
            this.dataGrid.SelectionMode = selectionMode;
            this.dataGrid.DataSource = dataView;
        }

        /// <summary>
        /// With infoOnly the form only informs: it has a single button that closes it.
        /// </summary>
        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool infoOnly)
            : this(dataView, caption, selectionMode)
        {
            if (infoOnly)
            {
                this.buttonCancel.Visible = false;
                this.CancelButton = this.buttonOK;
            }
        }

        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool infoOnly, bool[] visibleColumns)
            : this(dataView, caption, selectionMode, infoOnly)
        {
            _visibleColumns = visibleColumns;
        }

        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool[] visibleColumns, int[] columnWidths)
            : this(dataView, caption, selectionMode)
        {
            _visibleColumns = visibleColumns;
            _columnWidths = columnWidths;
        }

        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool[] visibleColumns, int[] columnWidths, string[] columnHeaders)
            : this(dataView, caption, selectionMode, visibleColumns, columnWidths)
        {
            _columnHeaders = columnHeaders;
        }

        /// <summary>
        /// fillColumn: index of the column that takes the remaining width (callers pass it as a
        /// number, 0 or 0d).
        /// </summary>
        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool[] visibleColumns, int[] columnWidths, string[] columnHeaders, double fillColumn)
            : this(dataView, caption, selectionMode, visibleColumns, columnWidths, columnHeaders)
        {
            _fillColumn = (int)fillColumn;
        }

        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool[] visibleColumns, int[] columnWidths, string[] columnHeaders, double fillColumn, Size formSize, string message = null)
            : this(dataView, caption, selectionMode, visibleColumns, columnWidths, columnHeaders, fillColumn)
        {
            this.Size = formSize;
            if (message != null)
            {
                _hasMessage = true;
                this._msg.Text = message;
            }
        }

        /// <summary>
        /// The tables are offered in a list above the grid; the first is shown first.
        /// </summary>
        public FormShowData(Dictionary<string, DataTable> groupedTabels, string caption, DataGridViewSelectionMode selectionMode, bool[] visibleColumns, int[] columnWidths, string[] columnHeaders)
            : this()
        {
            this.Text = caption;
            this.dataGrid.SelectionMode = selectionMode;
            _visibleColumns = visibleColumns;
            _columnWidths = columnWidths;
            _columnHeaders = columnHeaders;
            _groupedTabels = groupedTabels;
            if (groupedTabels != null && groupedTabels.Count > 0)
            {
                foreach (string key in groupedTabels.Keys)
                {
                    this.comboBoxGroups.Items.Add(key);
                }
                this.comboBoxGroups.Visible = groupedTabels.Count > 1;
                this.comboBoxGroups.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A double click on a row closes the form as OK.
        /// </summary>
        public void EnableDoubleClick()
        {
            _closeOnDoubleClick = true;
        }

        /// <summary>
        /// Gives the form's grid a context menu (GridContextMenuStrip) that copies the selected
        /// cells; callers add their own items to it.
        /// </summary>
        public void InitGridContextMenuStrip(FormShowData form)
        {
            form.GridContextMenuStrip = new ContextMenuStrip();
            ToolStripMenuItem miCopy = new ToolStripMenuItem { Name = "miCopy", Text = "Copy" };
            miCopy.Click += (sender, e) =>
            {
                DataObject data = form.dataGrid.GetClipboardContent();
                if (data != null)
                {
                    Clipboard.SetDataObject(data);
                }
            };
            form.GridContextMenuStrip.Items.Add(miCopy);
            form.dataGrid.ContextMenuStrip = form.GridContextMenuStrip;
        }

        /// <summary>
        /// Typing moves to the next row whose first visible text starts with what was typed.
        /// </summary>
        public void dataGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar))
            {
                return;
            }
            if ((DateTime.Now - _lastKeyTime).TotalSeconds > 1)
            {
                _searchText = "";
            }
            _lastKeyTime = DateTime.Now;
            _searchText += e.KeyChar;
            foreach (DataGridViewRow row in dataGrid.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (!cell.Visible || cell.Value == null || cell.Value is bool)
                    {
                        continue;
                    }
                    if (cell.Value.ToString().StartsWith(_searchText, StringComparison.CurrentCultureIgnoreCase))
                    {
                        dataGrid.ClearSelection();
                        dataGrid.CurrentCell = cell;
                        row.Selected = true;
                        e.Handled = true;
                        return;
                    }
                    break;
                }
            }
        }

        private void FormShowData_Load(object sender, EventArgs e)
        {
            if (SetFormLocationByMouse)
            {
                MyGUI.SetFormLocationByMouse(this);
            }
            else if (this.StartPosition == FormStartPosition.Manual)
            {
                this.CenterToScreen();
            }
        }

        private void FormShowData_Shown(object sender, EventArgs e)
        {
            _isLoded = true;
            if (ShowDataAfterShown != null)
            {
                ShowDataAfterShown(this, EventArgs.Empty);
            }
            RaiseSetStatistics();
        }

        private void comboBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            string key = this.comboBoxGroups.SelectedItem as string;
            if (key != null && _groupedTabels != null && _groupedTabels.ContainsKey(key) && _groupedTabels[key] != null)
            {
                this.dataGrid.DataSource = _groupedTabels[key].DefaultView;
                RaiseSetStatistics();
            }
        }

        /// <summary>
        /// Sets which columns show, their widths and header texts (by column index); with
        /// fillLastColumn the last visible column takes the remaining width.
        /// </summary>
        public void InitalizeDataGrid(bool[] visibleColumns, int[] columnWidths, string[] columnHeaders, bool fillLastColumn)
        {
            _visibleColumns = visibleColumns;
            _columnWidths = columnWidths;
            _columnHeaders = columnHeaders;
            _fillLastColumn = fillLastColumn;
            ApplyColumnSettings();
        }

        private void dataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            ApplyColumnSettings();
        }

        private void ApplyColumnSettings()
        {
            DataGridViewColumn lastVisible = null;
            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                DataGridViewColumn column = dataGrid.Columns[i];
                if (_visibleColumns != null && i < _visibleColumns.Length)
                {
                    column.Visible = _visibleColumns[i];
                }
                if (_columnWidths != null && i < _columnWidths.Length)
                {
                    column.Width = _columnWidths[i];
                }
                if (_columnHeaders != null && i < _columnHeaders.Length)
                {
                    column.HeaderText = _columnHeaders[i];
                }
                if (i == _fillColumn)
                {
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
                if (column.Visible)
                {
                    lastVisible = column;
                }
            }
            if (_fillLastColumn && lastVisible != null)
            {
                lastVisible.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (ShowDataCellDoubleClick != null)
            {
                ShowDataCellDoubleClick(sender, e);
            }
            if (_closeOnDoubleClick && e.RowIndex >= 0)
            {
                btOK_Click(this.buttonOK, EventArgs.Empty);
            }
        }

        /// <summary>
        /// OK: closes the form as OK once the ShowDataOkValidator handlers agree.
        /// </summary>
        protected virtual void btOK_Click(object sender, EventArgs e)
        {
            if (ShowDataOkValidator != null)
            {
                OkValidated = true;
                OkValidationMessage = null;
                ShowDataOkValidator(this, EventArgs.Empty);
                if (!OkValidated)
                {
                    if (!string.IsNullOrEmpty(OkValidationMessage))
                    {
                        MessageBox.Show(OkValidationMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void RaiseSetStatistics()
        {
            if (SetStatisticsEvent != null)
            {
                SetStatisticsEvent(this, EventArgs.Empty);
            }
            else if (this.buttonCancel.Visible && !_hasMessage)
            {
                _msg.Text = dataGrid.Rows.Count.ToString();
            }
        }
    }
}
