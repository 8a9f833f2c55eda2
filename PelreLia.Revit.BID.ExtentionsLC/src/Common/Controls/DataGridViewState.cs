/*
 * Takes a grid's scroll offsets, current cell and selected cells when it is constructed, and
 * RestoreState applies them to a grid later. Each saved item is first checked against the grid's
 * present row count and columns, and items that no longer fit are dropped.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Position of a grid taken before its data is rebound: the scroll position, the current cell
    /// and the selected cells (by row index and column name). RestoreState puts back what still
    /// exists.
    /// </summary>
    public class DataGridViewState
    {
        /// <summary>
        /// FirstDisplayedScrollingRowIndex is -1 when no row is shown, and RestoreState then leaves
        /// the vertical scroll alone.
        /// </summary>
        private readonly int _firstDisplayedRowIndex = -1;
        private readonly int _horizontalScrollingOffset;
        /// <summary>
        /// -1 means there was no current cell, and the column name then stays null.
        /// </summary>
        private readonly int _currentRowIndex = -1;
        private readonly string _currentColumnName;
        private readonly List<KeyValuePair<int, string>> _selectedCells = new List<KeyValuePair<int, string>>();

        public DataGridViewState(DataGridView dataGridView)
        {
            _firstDisplayedRowIndex = dataGridView.FirstDisplayedScrollingRowIndex;
            _horizontalScrollingOffset = dataGridView.HorizontalScrollingOffset;
            if (dataGridView.CurrentCell != null)
            {
                _currentRowIndex = dataGridView.CurrentCell.RowIndex;
                _currentColumnName = dataGridView.CurrentCell.OwningColumn.Name;
            }
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                _selectedCells.Add(new KeyValuePair<int, string>(cell.RowIndex, cell.OwningColumn.Name));
            }
        }

        public void RestoreState(DataGridView dataGridView)
        {
            // The column must also be visible, because giving CurrentCell a cell in a hidden
            // column throws InvalidOperationException.
            if (_currentRowIndex >= 0 && _currentRowIndex < dataGridView.Rows.Count &&
                dataGridView.Columns.Contains(_currentColumnName) && dataGridView.Columns[_currentColumnName].Visible)
            {
                dataGridView.CurrentCell = dataGridView.Rows[_currentRowIndex].Cells[_currentColumnName];
            }
            // Setting CurrentCell can select that cell, so the selection is cleared afterwards and
            // rebuilt from the saved list. For example, if cells (2,"Name") and (9,"Name") were
            // saved and the grid now has 5 rows, only row 2 is selected again.
            dataGridView.ClearSelection();
            foreach (KeyValuePair<int, string> cell in _selectedCells)
            {
                if (cell.Key >= 0 && cell.Key < dataGridView.Rows.Count && dataGridView.Columns.Contains(cell.Value))
                {
                    dataGridView.Rows[cell.Key].Cells[cell.Value].Selected = true;
                }
            }
            // Scrolling is applied last, because making a cell current may scroll it into view and
            // would otherwise override the saved position.
            if (_firstDisplayedRowIndex >= 0 && _firstDisplayedRowIndex < dataGridView.Rows.Count)
            {
                dataGridView.FirstDisplayedScrollingRowIndex = _firstDisplayedRowIndex;
            }
            dataGridView.HorizontalScrollingOffset = _horizontalScrollingOffset;
        }
    }
}
